/*
 * Exposes the Win32 CloseHandle call. SetLastError lets callers read the failure code through
 * Marshal.GetLastWin32Error, and the BOOL result is marshaled to bool.
 */
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Runtime.ConstrainedExecution;
using System.Security;

namespace MIVIRIO
{
  public class NativeMethods
  {
    [SuppressUnmanagedCodeSecurity]
    public static class UnsafeNativeMethods
    {
      [DllImport("kernel32.dll", SetLastError = true)]
      [return: MarshalAs(UnmanagedType.Bool)]
      unsafe public static extern bool CloseHandle(void* handle);
    }
  }
}
