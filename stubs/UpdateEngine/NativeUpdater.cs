// Stand-in for the native part of the updater, which can't be had here: it is compiled into the
// RenreRio assembly in place of the native code that Updater.cs calls. NativeUpdater allocates and
// builds CUpdaterInternal, whose first field is the IBriteTix interface pointer; IBriteTix hands
// each call to an UpdateEngine (UpdateEngine.cs) and returns an HRESULT.
using System;
using System.Runtime.InteropServices;

namespace RenreRio
{
	internal static unsafe class NativeUpdater
	{
		public static void* @new(uint size)
		{
			return (void*)Marshal.AllocHGlobal((int)size);
		}

		public static void delete(void* memory)
		{
			if (memory != null)
			{
				Marshal.FreeHGlobal((IntPtr)memory);
			}
		}

		public static CUpdaterInternal* ConstructUpdaterInternal(CUpdaterInternal* memory)
		{
			memory->_briteTix = (IBriteTix*)@new((uint)sizeof(IBriteTix));
			memory->_briteTix->_engine = GCHandle.ToIntPtr(GCHandle.Alloc(new UpdateEngine()));
			return memory;
		}

		/// <summary>
		/// The engine raises the download's progress and errors on the updater it is given here.
		/// </summary>
		public static int InitUpdaterInternal(CUpdaterInternal* updater, Updater owner)
		{
			updater->_briteTix->Engine.Owner = owner;
			return 0;
		}

		public static void ReleaseUpdaterInternal(CUpdaterInternal* updater)
		{
			GCHandle.FromIntPtr(updater->_briteTix->_engine).Free();
			delete(updater->_briteTix);
			updater->_briteTix = null;
		}
	}

	/// <summary>
	/// The updater object: one pointer, within the 12 bytes that Updater allocates for it.
	/// </summary>
	public unsafe struct CUpdaterInternal
	{
		internal IBriteTix* _briteTix;
	}

	public struct IBriteTix
	{
		private const int S_OK = 0;

		/// <summary>
		/// GCHandle of the UpdateEngine that does the work.
		/// </summary>
		internal IntPtr _engine;

		internal UpdateEngine Engine
		{
			get { return (UpdateEngine)GCHandle.FromIntPtr(_engine).Target; }
		}

		public int put_ProductID(string value) { Engine.ProductID = value; return S_OK; }
		public int put_SoftwareID(string value) { Engine.SoftwareID = value; return S_OK; }
		public int put_UpdateType(string value) { Engine.UpdateType = value; return S_OK; }
		public int put_Language(string value) { Engine.Language = value; return S_OK; }
		public int put_Version(string value) { Engine.Version = value; return S_OK; }
		public int put_OSVersion(string value) { Engine.OSVersion = value; return S_OK; }
		public int get_AvailableVersion(out string value) { value = Engine.AvailableVersion; return S_OK; }
		public int get_ReadMeUrl(out string value) { value = Engine.ReadMeUrl; return S_OK; }
		public int get_Package(out string value) { value = Engine.Package; return S_OK; }

		public int CheckForUpdates(out bool available)
		{
			available = false;
			try
			{
				available = Engine.CheckForUpdates();
				return S_OK;
			}
			catch (Exception ex)
			{
				return Marshal.GetHRForException(ex);
			}
		}

		public int DownloadUpdate()
		{
			try
			{
				Engine.DownloadUpdate();
				return S_OK;
			}
			catch (Exception ex)
			{
				return Marshal.GetHRForException(ex);
			}
		}
	}
}
