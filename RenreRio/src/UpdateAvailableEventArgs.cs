/*
 * Carries news of an available update to event handlers. Product, Notify and Downloaded are fixed
 * at construction. Cancel starts false and is the one value a handler can change. The booleans are
 * marshaled as one-byte values.
 */
using System;
using System.Runtime.InteropServices;

namespace RenreRio
{
    public class UpdateAvailableEventArgs : EventArgs
    {
        protected string _product;
        protected bool _notify, _downloaded, _cancel;
        
        public UpdateAvailableEventArgs(string product, [MarshalAs(UnmanagedType.U1)] bool notify, [MarshalAs(UnmanagedType.U1)] bool downloaded)
        {
            _product = product;
            _notify = notify;
            _downloaded = downloaded;
            _cancel = false;
        }
        
        public string Product 
        {
            get
            {
                return _product;
            }
        }
        
        public bool Notify
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return _notify;
            }
        }
        
        public bool Downloaded
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return _downloaded;
            }
        }
        
        /// <summary>
        /// Every handler receives this same instance from OnUpdateAvailable, so a true value set by
        /// one handler is seen by later handlers and by the caller that raised the event.
        /// </summary>
        public bool Cancel 
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return _cancel;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                _cancel = value;
            }
        }
    }
}
