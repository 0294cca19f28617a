/*
 * Exception that names the device that could not be used and records the HRESULT of the last Win32
 * error at the moment it is constructed.
 */
using System;
using System.Runtime.InteropServices;

namespace DalreZo
{
    public class DeviceUnavailableException : Exception
    {
        public DeviceUnavailableException(string device)
        {
            Device = device;
            hrError = Marshal.GetHRForLastWin32Error();
        }

        public string Device { get; private set; }
        public int hrError { get; private set; }
    }
}
