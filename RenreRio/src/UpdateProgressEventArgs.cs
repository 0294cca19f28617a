/*
 * Reports download progress for one product version to UpdateProgress handlers. All values are
 * fixed at construction except Cancel, which starts false and which any handler may set.
 */
using System;
using System.Runtime.InteropServices;

namespace RenreRio
{
	public class UpdateProgressEventArgs : EventArgs
	{
		protected string _product;
		protected string _version;
		protected long _size;
		protected ulong _percent;
		protected bool _cancel;

		public UpdateProgressEventArgs(string product, string version, long size, ulong percent)
		{
			_product = product;
			_version = version;
			_size = size;
			_percent = percent;
			_cancel = false;
		}

		public string Product
		{
			get
			{
				return _product;
			}
		}

		public string Version
		{
			get
			{
				return _version;
			}
		}

		public long Size
		{
			get
			{
				return _size;
			}
		}

		public ulong Percent
		{
			get
			{
				return _percent;
			}
		}

		/// <summary>
		/// This is marshaled as a one-byte boolean. All handlers share one instance, so a value set
		/// by one stays visible to the next and to the caller.
		/// </summary>
		public bool Cancel
		{
			[return : MarshalAs(UnmanagedType.U1)]
			get
			{
				return _cancel;
			}
			[param : MarshalAs(UnmanagedType.U1)]
			set
			{
				_cancel = value;
			}
		}
	}
}
