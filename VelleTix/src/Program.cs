using System;
using System.ComponentModel;
using System.Configuration;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace VelleTix
{
    /// <summary>
    /// The application and its entry point.
    /// </summary>
    class Program : Application
    {
        public delegate void DelegateNoArguments();

        /// <summary>
        /// Named system-wide mutex; only the process that creates it runs the UI.
        /// </summary>
        const string _singletonName = @"VelleTix{CEDC5347-3605-4C93-A5A9-3988A02EAA57}";
        static private Mutex _singleton = null;

        const string _eventNameBringToFront = @"VelleTix{8BC8FC34-F3AB-4BE1-B35A-0AA7C9FFEA2B}";
        /// <summary>
        /// Named auto-reset event that a second instance sets to ask the first to show its window.
        /// </summary>
        static private EventWaitHandle _BringToFrontEvent = new EventWaitHandle(false, EventResetMode.AutoReset, _eventNameBringToFront);

        // Event to gracefully shutdown the background thread
        const string _eventNameClosing = @"VelleTix{8EB102DB-1D36-4F26-A1A5-2C710A893215}";
        /// <summary>
        /// Set when the main window closes so the wait loop ends; auto-reset wakes only one waiter.
        /// </summary>
        static private EventWaitHandle _ClosingEvent = new EventWaitHandle(false, EventResetMode.AutoReset, _eventNameClosing);

        public const string QuickDiagnosticsKey = @"HKEY_CURRENT_USER\Software\Fabrikam\Drive Utilities\QuickDiagnostics\";
        public const string ExtendedDiagnosticsKey = @"HKEY_CURRENT_USER\Software\Fabrikam\Drive Utilities\ExtendedDiagnostics\";
        public const string RegisteredDrivesKey = @"HKEY_CURRENT_USER\Software\Fabrikam\Drive Utilities\RegisteredDrives\";

        /// <summary>
        /// The UnhandledException event handler.  Show to the user when an exception is thrown from the main thread.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The Dispatcher unhandled exception event.</param>
        void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            MessageBox.Show(Application.Current.MainWindow, e.Exception.Message, Application.Current.MainWindow.Title, MessageBoxButton.OK, MessageBoxImage.Error);
            // Keep the exception from crashing the app
            e.Handled = true;
        }

        /// <summary>
        /// Executes when brought to the front by the other instance.
        /// </summary>
        void OnBringToFront()
        {
            if (null != MainWindow)
            {
                MainWindow.WindowState = WindowState.Normal;
                // Toggling Topmost raises the window above others without leaving it pinned on
                // top.
                MainWindow.Topmost = true;
                MainWindow.Topmost = false;
                MainWindow.Activate();
            }
        }

        void OnMainWindowClosing(object sender, CancelEventArgs e)
        {
            _ClosingEvent.Set();
        }

        /// <summary>
        /// The background thread that waits on the other events.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The do work event.</param>
        void OnWaitEvents(object sender, DoWorkEventArgs e)
        {
            while (true)
            {
                // WaitAny returns the index of the signalled handle, so the order here must match
                // the case labels.
                EventWaitHandle[] events = new[] { _BringToFrontEvent, _ClosingEvent };
                try
                {
                    switch (WaitHandle.WaitAny(events))
                    {
                        case 0:
                            // Runs on a worker thread, so the window is activated through the UI
                            // dispatcher.
                            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new DelegateNoArguments(OnBringToFront));
                            break;
                        case 1:
                            // Gracefully cancel the thread
                            return;
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Load the UI. Apply the command line locale, instantiate the main window and set its font.
        /// </summary>
        void ProcessArguments(string[] args)
        {
            Application.Current.DispatcherUnhandledException += OnDispatcherUnhandledException;

            foreach (string rawArg in args)
            {
                // Arguments are matched case-insensitively; "locale=xx" or "locale xx" both give
                // the culture name as the second token.
                string arg = rawArg.ToLower();
                if (arg.StartsWith("locale"))
                {
                    string[] pair = arg.Split(new char[] { ' ', '\r', '\n', '=' }, StringSplitOptions.RemoveEmptyEntries);
                    string argument = pair.Length > 1 ? pair[1] : string.Empty;
                    if (false == string.IsNullOrEmpty(argument))
                    {
                        try
                        {
                            // An unknown culture name throws and is ignored, keeping the default
                            // UI culture.
                            Thread.CurrentThread.CurrentUICulture = new CultureInfo(argument);
                        }
                        catch { }
                    }
                }
            }

            if (null == MainWindow)
            {
                MainWindow = new MainWindow();
            }
            try
            {
                MainWindow.FontFamily = LormeVia.LocaleMgr.Instance.Font;
            }
            catch { }
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += OnWaitEvents;
            worker.RunWorkerAsync();

            string value = ConfigurationManager.AppSettings["CheckForUpdates"];
            bool bCheck = true;
            // A missing or unparsable setting means update checks stay on.
            if (!Boolean.TryParse(value, out bCheck))
                bCheck = true;
            if (bCheck)
                WDControls.SoftwareUpdateDlg.CheckForUpdate(false);
            MainWindow.Closing += this.OnMainWindowClosing;
            // ShowDialog blocks until the window closes, keeping the mutex held for the whole
            // session.
            MainWindow.ShowDialog();
        }

        /// <summary>
        /// The entry point into the program.
        /// </summary>
        /// <param name="args">Arguments from the command line.</param>
        [STAThread]
        static public void Main(string[] args)
        {
            try
            {
                bool created = false;
                // initiallyOwned is true, so the owning instance holds the mutex until the using
                // block disposes it.
                using (_singleton = new Mutex(true, _singletonName, out created))
                {
                    if (created)
                    {
                        Program app = new Program();
                        app.ProcessArguments(args);
                    }
                    else // Another instance is running!
                    {
                        // This instance exits at once after signalling the running one.
                        _BringToFrontEvent.Set();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }
    }
}
