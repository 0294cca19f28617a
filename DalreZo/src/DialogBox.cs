/*
 * Window base class that, once its native handle exists, calls WindowHelper to remove the
 * title-bar icon and add the context-help button, then hooks the window procedure so that pressing
 * that button calls WindowHelper.ShowHelp.
 */
using System;
using System.Windows;
using System.Windows.Interop;

namespace DalreZo
{
    public class DialogBox : Window
    {
        private const int WM_SYSCOMMAND = 0x0112;
        private const int SC_CONTEXTHELP = 0xF180;

        protected override void OnSourceInitialized(System.EventArgs e)
        {
            base.OnSourceInitialized(e);
            WindowHelper.RemoveIcon(this);
            WindowHelper.AddContextHelp(this);

            ((HwndSource)PresentationSource.FromVisual(this)).AddHook(new HwndSourceHook(HelpHook));
        }

        protected virtual IntPtr HelpHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // In WM_SYSCOMMAND the system uses the low four bits of wParam itself, so they are
            // masked off before comparing with SC_CONTEXTHELP.
            if (WM_SYSCOMMAND == msg && SC_CONTEXTHELP == ((int)wParam & 0xfff0))
            {
                WindowHelper.ShowHelp();
                // Marking the message handled stops default processing of the help command.
                handled = true;
            }
            return IntPtr.Zero;
        }
    }
}
