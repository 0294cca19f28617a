// Part of the stand-in for the drive layer (WDDM): the status of a drive's running self-test.
using System;

namespace WDDM
{
    public enum SelfTestCodes
    {
        None,
        QuickSelfTest,
        ExtendedSelfTest
    }

    public enum DiagnosticOperations
    {
        QuickSelfTest,
        ExtendedSelfTest
    }

    public class DiagnosticStatusEventArgs : EventArgs
    {
        /// <summary>
        /// Starts at 0 percent with no errors; the operation and status text are not kept, as
        /// nothing reads them back.
        /// </summary>
        public DiagnosticStatusEventArgs(string deviceUniqueId, DiagnosticOperations operation, string status)
        {
            DeviceUniqueId = deviceUniqueId;
        }

        public string DeviceUniqueId { get; private set; }
        public int PercentComplete { get; internal set; }
        public bool HasErrors { get; internal set; }
    }
}
