/*
 * Shows SMART status and the quick and extended self-test state for one drive, and records when
 * each self-test last passed. Assigning Drive resets the tab, loads the last pass times from the
 * registry under the drive's DeviceUniqueId, and restores the running display if a test is already
 * in progress. The run handlers start or cancel a test, and progress arrives through the static
 * WdDrive status event, which OnUpdateProgress moves onto the UI thread. The buttons' enabled
 * states act as shared state: a disabled SMART button means a test is running, and whether the
 * quick button is enabled tells which test it is.
 */
using System;
using System.Configuration;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Microsoft.Win32;

namespace VelleTix
{
    /// <summary>
    /// Interaction logic for DiagnosticsTab.xaml
    /// </summary>
    public partial class DiagnosticsTab : UserControl
    {
        /// <summary>
        /// Matches OnUpdateProgress, so the call can be queued through Dispatcher.BeginInvoke when
        /// a status event arrives on another thread.
        /// </summary>
        public delegate void UpdateProgressDelegate(WDDM.DiagnosticStatusEventArgs e);

        /// <summary>
        /// Drive whose status is shown. While it is null, progress events are dropped; its
        /// DeviceUniqueId filters events and names the registry values.
        /// </summary>
        private WDDM.WdDrive _Drive = null;

        public DiagnosticsTab()
        {
            InitializeComponent();
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // The event is static on WdDrive, so this tab receives status for every drive and must
            // filter by DeviceUniqueId in OnUpdateProgress.
            WDDM.WdDrive.DiagnosticOperationStatusEvent += UpdateProgress;
        }

        /// <summary>
        /// Picks the quick or the extended display by whether the quick button is enabled, since
        /// while a test runs only that test's button stays enabled. After the percentage is
        /// formatted into the localized text, any doubled percent sign is collapsed to a single
        /// one.
        /// </summary>
        private void ShowTimeRemaining(int percentComplete)
        {
            string text = string.Empty;
            if (PART_Quick_Button.IsEnabled)
            {
                text = string.Format(LormeVia.LocaleMgr.Instance.LookupString("QUICK_TEST_RUNNING_prg"), percentComplete);
                PART_Quick_Progress.Value = percentComplete;
                PART_QuickStatus.Text = text.Replace("%%", "%");
            }
            else
            {
                text = string.Format(LormeVia.LocaleMgr.Instance.LookupString("EXTENDED_TEST_RUNNING_prg"), percentComplete);
                PART_Extended_Progress.Value = percentComplete;
                PART_Extended.Text = text.Replace("%%", "%");
            }
        }

        /// <summary>
        /// Executes on the UI thread to update the diagnostics tab.
        /// </summary>
        /// <param name="e">Contains the diagnostic status.</param>
        private void OnUpdateProgress(WDDM.DiagnosticStatusEventArgs e)
        {
            // CheckAccess is false off the UI thread; the else branch re-queues this same call on
            // the dispatcher instead of touching controls here.
            if (this.CheckAccess())
            {
                if(null != _Drive)
                {
                    // Events are ignored while the tab is hidden or when they belong to another
                    // drive, so in those cases no pass time is written to the registry either.
                    if (this.Visibility == Visibility.Visible && e.DeviceUniqueId.Equals(_Drive.DeviceUniqueId))
                    {
                        // A disabled SMART button marks a running test. Once a test ends or is
                        // canceled that button is enabled again, so late events after that are
                        // ignored.
                        if (false == PART_SMART_Button.IsEnabled)
                        {
                            ShowTimeRemaining(e.PercentComplete);
                            // Errors are checked before completion, so a failing event at 100
                            // percent shows the failure label in place of the running test's
                            // status text and records no pass time.
                            if (e.HasErrors)
                            {
                                if (PART_Quick_Button.IsEnabled)
                                {
                                    PART_QuickStatus.Visibility = Visibility.Hidden;
                                    PART_QuickStatus_Failed.Visibility = Visibility.Visible;
                                }
                                else
                                {
                                    PART_Extended.Visibility = Visibility.Hidden;
                                    PART_Extended_Failed_Label.Visibility = Visibility.Visible;
                                }
                            }
                            else if (e.PercentComplete >= 100)
                            {
                                // Optional DateTimeFormat app setting; when it is missing or
                                // blank, the "F" full date/time pattern is used.
                                string format = ConfigurationManager.AppSettings["DateTimeFormat"];
                                if (PART_Quick_Button.IsEnabled)
                                {
                                    PART_QuickStatus.Text = string.Format("{0} {1}",
                                        LormeVia.LocaleMgr.Instance.LookupString("QUICK_TEST_PASSED_REALTIME_prg"),
                                        DateTime.Now.ToString(string.IsNullOrWhiteSpace(format) ? "F" : format));
                                    try
                                    {
                                        // Stores the pass time as a FILETIME QWORD named by the
                                        // drive's unique id, which the Drive setter reads back.
                                        // Registry errors are swallowed so the display still
                                        // updates.
                                        Registry.SetValue(Program.QuickDiagnosticsKey, _Drive.DeviceUniqueId, DateTime.Now.ToFileTime(), RegistryValueKind.QWord);
                                    }
                                    catch { }
                                }
                                else
                                {
                                    PART_Extended.Text = string.Format("{0} {1}",
                                        LormeVia.LocaleMgr.Instance.LookupString("EXTENDED_TEST_PASSED_REALTIME_prg"),
                                        DateTime.Now.ToString(string.IsNullOrWhiteSpace(format) ? "F" : format));
                                    try
                                    {
                                        Registry.SetValue(Program.ExtendedDiagnosticsKey, _Drive.DeviceUniqueId, DateTime.Now.ToFileTime(), RegistryValueKind.QWord);
                                    }
                                    catch { }
                                }
                            }
                            // Failure and completion both end the test: the timer stops, the
                            // captions change back from cancel, and all three buttons are enabled
                            // again, which also clears the running marker.
                            if (e.HasErrors || e.PercentComplete >= 100)
                            {
                                _Drive.DiagnosticTimer.Stop();
                                PART_Quick_Label.Text = LormeVia.LocaleMgr.Instance.LookupString("QUICK_TEST_btn");
                                PART_Extended_Label.Text = LormeVia.LocaleMgr.Instance.LookupString("EXTENDED_TEST_btn");
                                PART_Extended_Button.IsEnabled = true;
                                PART_SMART_Button.IsEnabled = true;
                                PART_Quick_Button.IsEnabled = true;
                                PART_Quick_Progress.Visibility = Visibility.Hidden;
                                PART_Extended_Progress.Visibility = Visibility.Hidden;
                            }
                        }
                    }
                }
            }
            else
            {
                // BeginInvoke does not wait, so the event thread goes on while this update waits
                // at Normal priority.
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new UpdateProgressDelegate(OnUpdateProgress), e);
            }
        }

        /// <summary>
        /// Handler for the static event. The Drive setter and the run handlers also call it
        /// directly with made-up arguments to show the starting state at once.
        /// </summary>
        private void UpdateProgress(object sender, WDDM.DiagnosticStatusEventArgs e)
        {
            OnUpdateProgress(e);
        }

        /// <summary>
        /// If CancelDiagnostic throws, or _Drive is null, the exception is swallowed and none of
        /// the following resets run, so the buttons keep their running state.
        /// </summary>
        private void CancelTest()
        {
            try
            {
                _Drive.CancelDiagnostic();
                PART_Quick_Label.Text = LormeVia.LocaleMgr.Instance.LookupString("QUICK_TEST_btn");
                PART_Extended_Label.Text = LormeVia.LocaleMgr.Instance.LookupString("EXTENDED_TEST_btn");
                PART_SMART_Passed_Label.Visibility = System.Windows.Visibility.Hidden;
                PART_SMART_Failed_Label.Visibility = System.Windows.Visibility.Hidden;
                PART_Extended_Button.IsEnabled = true;
                PART_SMART_Button.IsEnabled = true;
                PART_Quick_Button.IsEnabled = true;
                PART_Quick_Progress.Visibility = Visibility.Hidden;
                PART_Extended_Progress.Visibility = Visibility.Hidden;
                _Drive.DiagnosticTimer.Stop();
            }
            catch { }
        }

        /// <summary>
        /// Write-only. Every indicator is reset to idle before the new drive is taken, so switching
        /// drives never leaves the previous drive's results on screen; any exception is swallowed.
        /// </summary>
        public WDDM.WdDrive Drive
        {
            set
            {
                try
                {
                    PART_Extended_Button.IsEnabled = true;
                    PART_SMART_Button.IsEnabled = true;
                    PART_Quick_Button.IsEnabled = true;
                    PART_Quick_Label.Text = LormeVia.LocaleMgr.Instance.LookupString("QUICK_TEST_btn");
                    PART_Extended_Label.Text = LormeVia.LocaleMgr.Instance.LookupString("EXTENDED_TEST_btn");
                    PART_SMART_Passed_Label.Visibility = System.Windows.Visibility.Hidden;
                    PART_SMART_Failed_Label.Visibility = System.Windows.Visibility.Hidden;
                    PART_Quick_Progress.Visibility = Visibility.Hidden;
                    PART_QuickStatus_Failed.Visibility = Visibility.Hidden;
                    PART_Extended_Progress.Visibility = Visibility.Hidden;
                    PART_Extended_Failed_Label.Visibility = Visibility.Hidden;
                    PART_Quick_Progress.Value = 0;
                    PART_Extended_Progress.Value = 0;
                    PART_QuickStatus.Text = string.Empty;
                    PART_QuickStatus.Visibility = Visibility.Visible;
                    PART_Extended.Text = string.Empty;
                    PART_Extended.Visibility = Visibility.Visible;
                    _Drive = value;
                    if (null != _Drive)
                    {
                        string format = ConfigurationManager.AppSettings["DateTimeFormat"];
                        try
                        {
                            // Registry.GetValue returns the given null default when the value is
                            // missing, leaving the status text empty; a stored FILETIME is turned
                            // back into local time.
                            var valueobject = Registry.GetValue(Program.QuickDiagnosticsKey, _Drive.DeviceUniqueId, null);
                            if (null != valueobject)
                            {
                                DateTime dt = DateTime.FromFileTime(Convert.ToInt64(valueobject));
                                PART_QuickStatus.Text = string.Format("{0} {1}",
                                LormeVia.LocaleMgr.Instance.LookupString("QUICK_TEST_PASSED_HISTORICAL_prg"),
                                dt.ToString(string.IsNullOrWhiteSpace(format) ? "F" : format));
                            }
                        }
                        catch { }
                        try
                        {
                            var valueobject = Registry.GetValue(Program.ExtendedDiagnosticsKey, _Drive.DeviceUniqueId, null);
                            if (null != valueobject)
                            {
                                DateTime dt = DateTime.FromFileTime(Convert.ToInt64(valueobject));
                                PART_Extended.Text = string.Format("{0} {1}",
                                LormeVia.LocaleMgr.Instance.LookupString("EXTENDED_TEST_PASSED_HISTORICAL_prg"),
                                dt.ToString(string.IsNullOrWhiteSpace(format) ? "F" : format));
                            }
                        }
                        catch { }

                        // A test may already be running on this drive when it is assigned. The
                        // running display is then restored: the timer starts, only that test's
                        // button stays enabled to act as cancel, and an initial status is pushed
                        // through UpdateProgress.
                        if (true == _Drive.DiagnosticsInProcess)
                        {
                            WDDM.DiagnosticStatusEventArgs s = null;
                            switch (_Drive.Op)
                            {
                                case WDDM.SelfTestCodes.ExtendedSelfTest:
                                    {
                                        _Drive.DiagnosticTimer.Start();
                                        PART_Extended_Button.IsEnabled = true;
                                        PART_SMART_Button.IsEnabled = false;
                                        PART_Quick_Button.IsEnabled = false;
                                        s = new WDDM.DiagnosticStatusEventArgs(_Drive.DeviceUniqueId, WDDM.DiagnosticOperations.ExtendedSelfTest, string.Empty);
                                        PART_Extended_Progress.Visibility = Visibility.Visible;
                                        PART_Extended_Label.Text = LormeVia.LocaleMgr.Instance.LookupString("CANCEL_btn");
                                    }
                                    UpdateProgress(this, s);
                                    break;
                                case WDDM.SelfTestCodes.QuickSelfTest:
                                    {
                                        _Drive.DiagnosticTimer.Start();
                                        PART_Quick_Button.IsEnabled = true;
                                        PART_SMART_Button.IsEnabled = false;
                                        PART_Extended_Button.IsEnabled = false;
                                        s = new WDDM.DiagnosticStatusEventArgs(_Drive.DeviceUniqueId, WDDM.DiagnosticOperations.QuickSelfTest, string.Empty);
                                        PART_QuickStatus.Visibility = Visibility.Visible;
                                        PART_Quick_Progress.Visibility = Visibility.Visible;
                                        PART_Quick_Label.Text = LormeVia.LocaleMgr.Instance.LookupString("CANCEL_btn");
                                    }
                                    UpdateProgress(this, s);
                                    break;
                                // Reached when a diagnostic is in process but Op is neither
                                // self-test code.
                                default:
                                    PART_SMART_Button.IsEnabled = true;
                                    PART_SMART_Button.IsEnabled = true;
                                    PART_Extended_Button.IsEnabled = true;
                                    PART_Extended_Progress.Visibility = System.Windows.Visibility.Hidden;
                                    PART_Quick_Progress.Visibility = System.Windows.Visibility.Hidden;
                                    break;
                            }
                        }
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Reads QuickSMARTStatus synchronously: true shows the passed label, false the failed one.
        /// </summary>
        private void OnRunSMART(object sender, RoutedEventArgs e)
        {
            bool on = _Drive.QuickSMARTStatus;
            PART_SMART_Passed_Label.Visibility = on ? Visibility.Visible : Visibility.Hidden;
            PART_SMART_Failed_Label.Visibility = on ? Visibility.Hidden : Visibility.Visible;
        }

        private void OnRunQuick(object sender, RoutedEventArgs e)
        {
            // One button both starts and cancels. A click while a diagnostic is in process and
            // this button is enabled is a cancel; during an extended test this button is disabled,
            // so this branch is then never reached from here.
            if (PART_Quick_Button.IsEnabled && true == _Drive.DiagnosticsInProcess)
            {
                CancelTest();
                PART_QuickStatus.Text = LormeVia.LocaleMgr.Instance.LookupString("QUICK_TEST_CANCELED_prg");
            }
            else
            {
                // After the test starts, the caption changes to cancel and the other buttons are
                // disabled; disabling SMART is what lets OnUpdateProgress accept this drive's
                // events.
                _Drive.PerformQuickDriveTest();
                PART_Quick_Label.Text = LormeVia.LocaleMgr.Instance.LookupString("CANCEL_btn");
                PART_QuickStatus.Visibility = Visibility.Visible;
                PART_SMART_Button.IsEnabled = false;
                PART_Extended_Button.IsEnabled = false;
                WDDM.DiagnosticStatusEventArgs s = new WDDM.DiagnosticStatusEventArgs(_Drive.DeviceUniqueId, WDDM.DiagnosticOperations.QuickSelfTest, "start");
                PART_Quick_Progress.Visibility = Visibility.Visible;
                // A "start" status is pushed at once so progress shows before the first event from
                // the drive.
                UpdateProgress(this, s);
            }
        }

        private void OnRunExtended(object sender, RoutedEventArgs e)
        {
            // Mirror of the quick handler: while an extended test runs, the quick and SMART
            // buttons are disabled and this button acts as cancel.
            if (PART_Extended_Button.IsEnabled && true == _Drive.DiagnosticsInProcess)
            {
                CancelTest();
                PART_Extended.Text = LormeVia.LocaleMgr.Instance.LookupString("EXTENDED_TEST_CANCELED_prg");
            }
            else
            {
                // Unlike the quick path, the extended button stays enabled, so ShowTimeRemaining
                // sees the quick button disabled and updates the extended display.
                _Drive.PerformCompleteDriveTest();
                PART_Extended_Label.Text = LormeVia.LocaleMgr.Instance.LookupString("CANCEL_btn");
                PART_Extended.Visibility = Visibility.Visible;
                PART_Quick_Button.IsEnabled = false;
                PART_SMART_Button.IsEnabled = false;
                WDDM.DiagnosticStatusEventArgs s = new WDDM.DiagnosticStatusEventArgs(_Drive.DeviceUniqueId, WDDM.DiagnosticOperations.ExtendedSelfTest, "start");
                PART_Extended_Progress.Visibility = Visibility.Visible;
                UpdateProgress(this, s);
            }
        }
    }
}
