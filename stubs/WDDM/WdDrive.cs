// Stand-in for the drive layer (WDDM), which talks to the USB drives: a device that can't be had
// here. The drives come from Drives.xml beside the program; what the tabs change (password, hint,
// stored password, lock state, self-tests) is kept in memory, and every answer is computed from
// that state and the drive's data.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Timers;
using System.Xml.Linq;

namespace WDDM
{
    public class WdDrive
    {
        private const int HardwarePasswordLength = 32;
        private const int MaxWrongPasswords = 5;

        private readonly bool _encryption;
        private readonly bool _smartPasses;
        private readonly bool _quickTestPasses;
        private readonly bool _extendedTestPasses;
        private string _password;
        private string _hint = string.Empty;
        private string _storedPassword;
        private int _wrongPasswords;
        private int _percentComplete;

        /// <summary>
        /// Raised for every drive as the timer advances its running self-test.
        /// </summary>
        public static event EventHandler<DiagnosticStatusEventArgs> DiagnosticOperationStatusEvent;

        /// <summary>
        /// Lists the drives of the data file beside the program.
        /// </summary>
        public static List<WdDrive> GetDrives()
        {
            string dataFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Drives.xml");
            return XDocument.Load(dataFile).Root.Elements("drive").Select(d => new WdDrive(d)).ToList();
        }

        private WdDrive(XElement drive)
        {
            DeviceName = (string)drive.Attribute("name");
            SerialNumber = (string)drive.Attribute("serial");
            DeviceUniqueId = (string)drive.Attribute("id");
            PID = (string)drive.Attribute("pid");
            Capacity = (ulong)drive.Attribute("capacity");
            FirmwareVersion = (string)drive.Attribute("firmware");
            DriveLetters = (string)drive.Attribute("letters");
            _encryption = (bool)drive.Attribute("encryption");
            _smartPasses = (bool)drive.Attribute("smart");
            _quickTestPasses = (bool)drive.Attribute("quicktest");
            _extendedTestPasses = (bool)drive.Attribute("extendedtest");
            DiagnosticTimer = new Timer(1000);
            DiagnosticTimer.Elapsed += OnDiagnosticTimer;
        }

        public string DeviceName { get; private set; }
        public string SerialNumber { get; private set; }
        public string DeviceUniqueId { get; private set; }
        public string PID { get; private set; }
        public ulong Capacity { get; private set; }
        public string FirmwareVersion { get; private set; }
        public string DriveLetters { get; private set; }

        #region Security

        public bool IsDriveLocked { get; set; }
        public bool DisableCDROM { get; set; }

        /// <summary>
        /// 32 on a drive with hardware encryption, 0 on one without.
        /// </summary>
        public int PasswordLength
        {
            get { return _encryption ? HardwarePasswordLength : 0; }
        }

        /// <summary>
        /// A drive with hardware encryption is erased by changing its key, not formatted.
        /// </summary>
        public bool DriveSecurity()
        {
            return _encryption;
        }

        public bool IsUnlocksExceeded
        {
            get { return _wrongPasswords >= MaxWrongPasswords; }
        }

        public bool SetPassword(string password)
        {
            if (_password != null)
            {
                return false;
            }
            _password = password;
            return true;
        }

        public bool ChangePassword(string currentPassword, string password)
        {
            if (!IsCurrentPassword(currentPassword))
            {
                return false;
            }
            _password = password;
            return true;
        }

        public bool RemovePassword(string currentPassword)
        {
            if (!IsCurrentPassword(currentPassword))
            {
                return false;
            }
            _password = null;
            return true;
        }

        /// <summary>
        /// A wrong password on a drive that has one counts toward the unlock limit.
        /// </summary>
        private bool IsCurrentPassword(string password)
        {
            if (_password == null)
            {
                return false;
            }
            if (_password != password)
            {
                _wrongPasswords++;
                return false;
            }
            return true;
        }

        public string GetPasswordHint()
        {
            return _hint;
        }

        public void SetPasswordHint(string hint)
        {
            _hint = hint;
        }

        /// <summary>
        /// The stored password unlocks the drive for this user without asking.
        /// </summary>
        public void StoreEncryptedPassword(string password, bool useUI)
        {
            _storedPassword = password;
        }

        public void RemoveEncryptedPassword(bool useUI)
        {
            _storedPassword = null;
        }

        public bool HasStoredPassword(bool useUI)
        {
            return _storedPassword != null;
        }

        #endregion

        #region Diagnostics

        public bool QuickSMARTStatus
        {
            get { return _smartPasses; }
        }

        public SelfTestCodes Op { get; private set; }

        public bool DiagnosticsInProcess
        {
            get { return Op != SelfTestCodes.None; }
        }

        public Timer DiagnosticTimer { get; private set; }

        public void PerformQuickDriveTest()
        {
            StartSelfTest(SelfTestCodes.QuickSelfTest);
        }

        public void PerformCompleteDriveTest()
        {
            StartSelfTest(SelfTestCodes.ExtendedSelfTest);
        }

        public void CancelDiagnostic()
        {
            Op = SelfTestCodes.None;
            DiagnosticTimer.Stop();
        }

        private void StartSelfTest(SelfTestCodes op)
        {
            Op = op;
            _percentComplete = 0;
            DiagnosticTimer.Start();
        }

        /// <summary>
        /// Each tick advances the running self-test, the quick one by 10 percent and the extended
        /// one by 2; at 100 the test ends, with HasErrors where the drive's data says it fails.
        /// </summary>
        private void OnDiagnosticTimer(object sender, ElapsedEventArgs e)
        {
            SelfTestCodes op = Op;
            if (op == SelfTestCodes.None)
            {
                return;
            }
            bool quick = op == SelfTestCodes.QuickSelfTest;
            _percentComplete = Math.Min(100, _percentComplete + (quick ? 10 : 2));
            DiagnosticStatusEventArgs status = new DiagnosticStatusEventArgs(DeviceUniqueId,
                quick ? DiagnosticOperations.QuickSelfTest : DiagnosticOperations.ExtendedSelfTest, string.Empty);
            status.PercentComplete = _percentComplete;
            if (_percentComplete == 100)
            {
                status.HasErrors = !(quick ? _quickTestPasses : _extendedTestPasses);
                CancelDiagnostic();
            }
            EventHandler<DiagnosticStatusEventArgs> handler = DiagnosticOperationStatusEvent;
            if (handler != null)
            {
                handler(this, status);
            }
        }

        #endregion
    }
}
