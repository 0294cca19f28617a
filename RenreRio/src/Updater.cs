/*
 * Wraps a native updater object behind managed properties and methods, and sends three kinds of
 * update events to subscribed handlers. Every member that calls native code goes through p, which
 * creates and initializes the native object on first use and returns its interface pointer. Each
 * returned HRESULT passes through TestHR, so native failures surface as exceptions. Dispose
 * releases the native object; a later use of p would create a new one.
 */
using System;
using System.Runtime.InteropServices;

namespace RenreRio
{
	public class Updater : IDisposable
	{
		/// <summary>
		/// This stays null until p first runs, and becomes null again after Dispose or after a
		/// failed initialization; this instance owns what it points to.
		/// </summary>
		protected unsafe CUpdaterInternal *_p;
		protected UpdateAvailableDelegate _UpdateAvailable;
		protected UpdateErrorDelegate _UpdateError;
		protected UpdateProgressDelegate _UpdateProgress;

		protected unsafe IBriteTix *p
		{
			get
			{
				// Creation is lazy, so constructing an Updater runs no native code.
				if (this._p == null)
				{
					CUpdaterInternal *created;
					CUpdaterInternal *memory = (CUpdaterInternal *)NativeUpdater.@new(12u);
					bool constructed = false;
					try
					{
						if (memory != null)
						{
							created = NativeUpdater.ConstructUpdaterInternal(memory);
						}
						else
						{
							created = null;
						}
						// The flag is set only after construction returns. If
						// ConstructUpdaterInternal throws, the finally block frees the allocated
						// memory before the exception continues.
						constructed = true;
					}
					finally
					{
						if (!constructed)
						{
							NativeUpdater.delete(memory);
						}
					}
					this._p = created;
					int hr = NativeUpdater.InitUpdaterInternal(created, this);
					if (hr < 0)
					{
						CUpdaterInternal *p = this._p;
						if (p != null)
						{
							NativeUpdater.ReleaseUpdaterInternal(p);
							NativeUpdater.delete(p);
						}
						// Clearing the field makes the next access to p start over instead of
						// reusing the failed object.
						this._p = null;
						Marshal.ThrowExceptionForHR(hr);
					}
				}
				// The internal object's first pointer-sized field is read as the interface
				// pointer.
				return *(IBriteTix **)this._p;
			}
		}

		/// <summary>
		/// Negative HRESULTs are failures and become exceptions. Zero and positive values, such as
		/// 1, pass without effect.
		/// </summary>
		protected void TestHR(int hr)
		{
			if (hr < 0)
			{
				Marshal.ThrowExceptionForHR(hr);
			}
		}

		/// <summary>
		/// Each setter forwards straight to the native object; whichever member is used first also
		/// creates it.
		/// </summary>
		public unsafe string ProductID
		{
			set
			{
				this.TestHR(this.p->put_ProductID(value));
			}
		}

		public unsafe string SoftwareID
		{
			set
			{
				this.TestHR(this.p->put_SoftwareID(value));
			}
		}

		public unsafe string UpdateType
		{
			set
			{
				this.TestHR(this.p->put_UpdateType(value));
			}
		}

		public unsafe string Language
		{
			set
			{
				this.TestHR(this.p->put_Language(value));
			}
		}

		/// <summary>
		/// The installed version; only a newer one counts as an update.
		/// </summary>
		public unsafe string Version
		{
			set
			{
				this.TestHR(this.p->put_Version(value));
			}
		}

		public unsafe string OSVersion
		{
			set
			{
				this.TestHR(this.p->put_OSVersion(value));
			}
		}

		public unsafe string AvailableVersion
		{
			get
			{
				string value;
				this.TestHR(this.p->get_AvailableVersion(out value));
				return value;
			}
		}

		public unsafe string ReadMeUrl
		{
			get
			{
				string value;
				this.TestHR(this.p->get_ReadMeUrl(out value));
				return value;
			}
		}

		/// <summary>
		/// The local file that the update package is downloaded to.
		/// </summary>
		public unsafe string Package
		{
			get
			{
				string value;
				this.TestHR(this.p->get_Package(out value));
				return value;
			}
		}

		/// <summary>
		/// Returns the flag filled in by the native check; a failed check throws instead of
		/// returning false.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool CheckForUpdates()
		{
			bool available;
			this.TestHR(this.p->CheckForUpdates(out available));
			return available;
		}

		/// <summary>
		/// Returns at once; the download reports through UpdateProgress and UpdateError.
		/// </summary>
		public unsafe void DownloadUpdate()
		{
			this.TestHR(this.p->DownloadUpdate());
		}

		public unsafe Updater()
		{
			this._p = null;
		}

		private unsafe void ReleaseInternal()
		{
			CUpdaterInternal *p = this._p;
			if (p != null)
			{
				NativeUpdater.ReleaseUpdaterInternal(p);
				NativeUpdater.delete(p);
			}
		}

		public event UpdateAvailableDelegate UpdateAvailable
		{
			add
			{
				// Combining with a null field yields just the new handler, and removing the last
				// handler sets the field back to null.
				this._UpdateAvailable = (Delegate.Combine(this._UpdateAvailable, value) as UpdateAvailableDelegate);
			}
			remove
			{
				this._UpdateAvailable = (Delegate.Remove(this._UpdateAvailable, value) as UpdateAvailableDelegate);
			}
		}

		public event UpdateErrorDelegate UpdateError
		{
			add
			{
				this._UpdateError = (Delegate.Combine(this._UpdateError, value) as UpdateErrorDelegate);
			}
			remove
			{
				this._UpdateError = (Delegate.Remove(this._UpdateError, value) as UpdateErrorDelegate);
			}
		}

		public event UpdateProgressDelegate UpdateProgress
		{
			add
			{
				this._UpdateProgress = (Delegate.Combine(this._UpdateProgress, value) as UpdateProgressDelegate);
			}
			remove
			{
				this._UpdateProgress = (Delegate.Remove(this._UpdateProgress, value) as UpdateProgressDelegate);
			}
		}

		public void OnUpdateAvailable(UpdateAvailableEventArgs e)
		{
			if (null != this._UpdateAvailable)
			{
				// The same argument array and event object go to every handler, so a Cancel set by
				// one is visible to the next. Each handler runs on its own through DynamicInvoke,
				// and any exception it throws is swallowed so the remaining handlers still run.
				object[] args = new object[] { e };
				Delegate[] invocationList = this._UpdateAvailable.GetInvocationList();
				for (int i = 0; i < invocationList.Length; i++)
				{
					Delegate handler = invocationList[i];
					try
					{
						handler.DynamicInvoke(args);
					}
					catch (Exception)
					{
					}
				}
			}
		}

		public void OnUpdateError(UpdateErrorEventArgs e)
		{
			if (null != this._UpdateError)
			{
				// This dispatches like OnUpdateAvailable: every handler runs even if an earlier
				// one throws.
				object[] args = new object[] { e };
				Delegate[] invocationList = this._UpdateError.GetInvocationList();
				for (int i = 0; i < invocationList.Length; i++)
				{
					Delegate handler = invocationList[i];
					try
					{
						handler.DynamicInvoke(args);
					}
					catch (Exception)
					{
					}
				}
			}
		}

		public void OnUpdateProgress(UpdateProgressEventArgs e)
		{
			if (null != this._UpdateProgress)
			{
				// This dispatches like OnUpdateAvailable: every handler runs even if an earlier
				// one throws.
				object[] args = new object[] { e };
				Delegate[] invocationList = this._UpdateProgress.GetInvocationList();
				for (int i = 0; i < invocationList.Length; i++)
				{
					Delegate handler = invocationList[i];
					try
					{
						handler.DynamicInvoke(args);
					}
					catch (Exception)
					{
					}
				}
			}
		}

		protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// Native resources are released only on an explicit Dispose. Nulling the field makes
			// repeated calls do nothing.
			if (disposing)
			{
				CUpdaterInternal *p = this._p;
				if (p != null)
				{
					NativeUpdater.ReleaseUpdaterInternal(p);
					NativeUpdater.delete(p);
					this._p = null;
				}
			}
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
