/*
 * Holds the error text passed to UpdateError handlers; it cannot change after construction.
 */
using System;

namespace RenreRio
{
	public class UpdateErrorEventArgs : EventArgs
	{
		protected string _error;

		public UpdateErrorEventArgs(string error)
		{
			_error = error;
		}

		public string Error
		{
			get
			{
				return _error;
			}
		}
	}
}
