/*
 * Checks for a newer release in the background, offers it in a dialog, downloads it, then unpacks
 * it and launches its installer. CheckForUpdate runs OnCheckForUpdate on a worker thread. That
 * worker sends either OnUpdateAvailable or a localized message box back to the UI thread.
 * OnUpdateAvailable shows this dialog and then the download dialog. It disables the main window
 * and starts a second worker, which unzips the package in an external process and starts the
 * installer found inside. When that worker finishes, the main window is enabled again, and it is
 * closed if the unzip succeeded.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Threading;
using System.ComponentModel;
using System.Windows.Input;

using DalreZo;
using System.Reflection;
using System.Diagnostics;

using LormeVia;

namespace WDControls
{
    public partial class SoftwareUpdateDlg : Window
    {
        public SoftwareUpdateDlg(string version, string readmeUrl)
        {
            InitializeComponent();

            Version = version;
            ReadmeUrl = readmeUrl;
        }

        public string Version { get; private set; }
        public string ReadmeUrl { get; private set; }

        public delegate void DelegateDisplayUpdateMsg(string message);
        public static void OnDisplayUpdateInfo(string message)
        {
            // The message is a resource key that is translated before display; the main window
            // serves as both owner and title, so it must exist.
            MessageBox.Show(Application.Current.MainWindow, LocaleMgr.Instance.LookupString(message), Application.Current.MainWindow.Title, MessageBoxButton.OK, MessageBoxImage.Information);
        }
        public static void OnDisplayUpdateError(string message)
        {
            MessageBox.Show(Application.Current.MainWindow, LocaleMgr.Instance.LookupString(message), Application.Current.MainWindow.Title, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        #region UNZIP
        private static void OnUnzipUpdate(object sender, DoWorkEventArgs e)
        {
            string zipFile = e.Argument as string;
            try
            {
                string extractTo = zipFile.Remove(zipFile.Length - Path.GetExtension(zipFile).Length);

                // Create output folder if it doesn't exist already
                if (!Directory.Exists(extractTo))
                {
                    Directory.CreateDirectory(extractTo);
                }

                /*
                Process.Start to unzip package in external process
                Because OnUnzipUpdateCompleted 
                will close Application if ExitCode iz Zero,
                but the async thread will be terminated with Application,
                preventing it from getting ExitCode
                */
                ProcessStartInfo startInfo = new ProcessStartInfo();
                // Falls back to the plain Common Program Files folder when the x86 folder path
                // comes back empty.
                string binroot=Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFilesX86);
                if(string.IsNullOrEmpty(binroot))
                {
                   binroot=Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles);
                }               
                startInfo.WorkingDirectory = Path.Combine(binroot,@"ObsaVio\DALMEVIA Unzip\");
                startInfo.FileName = "WDUnzip.exe";
                // Both paths are quoted so that folders containing spaces stay single arguments.
                startInfo.Arguments = string.Format("\"{0}\" \"{1}\"", zipFile, extractTo);
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                using (Process unzip = Process.Start(startInfo))
                {
                   unzip.WaitForExit();
                   e.Result = unzip.ExitCode;
                }
                // Only a zero exit code leads to a launch. An .msi is preferred and run through
                // msiexec /i; otherwise the first .exe is started. Only the first match of either
                // kind is used.
                if((int)e.Result==0)
                {
                   // Process update package
                   foreach(string sFile in Directory.EnumerateFiles(extractTo,"*.msi"))
                   {
                      string arg=string.Format("/i \"{0}\"", sFile);
                      Process.Start("msiexec", arg)?.Dispose();
                      return;               
                   }
                   foreach(string sFile in Directory.EnumerateFiles(extractTo,"*.exe"))
                   {
                      Process.Start(sFile)?.Dispose();
                      return;               
                   }                   
                }
            }
            finally
            {
                // Delete zipped package
                try { File.Delete(zipFile); }
                catch { }
            }
        }

        private static void OnUnzipUpdateCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs on the UI thread and undoes the wait cursor and disabled content set in
            // OnUpdateAvailable.
            Application.Current.MainWindow.Cursor = null;
            ((UIElement)Application.Current.MainWindow.Content).IsEnabled = true;

            // Result throws when the worker failed, so it is read only when there is no error.
            int exitCode = e.Error == null ? (int)e.Result : -1;
            // A failed worker yields -1, so the window stays open and the worker's exception is
            // rethrown here on the UI thread.
            if (exitCode == 0)
            {
                Application.Current.MainWindow.Close();
            }
            if (e.Error != null)
            {
                throw e.Error;
            }
        }
        #endregion

        #region CHECK_UPDATE
        public delegate void DelegateUpdateAvailable(string version, string readmeUrl);
        public static void OnUpdateAvailable(string version,string readmeUrl)
        {
           SoftwareUpdateDlg dlg = new SoftwareUpdateDlg(version,readmeUrl);
           dlg.FontFamily=Application.Current.MainWindow.FontFamily;
           dlg.Owner=Application.Current.MainWindow;
           
           // ShowDialog returns true only when OnUpdateSoftware sets DialogResult; cancelling
           // either dialog stops before the unzip worker starts.
           if (dlg.ShowDialog()== true)
           {
              SoftwareUpdateDownloadDlg prg = new SoftwareUpdateDownloadDlg();
              prg.FontFamily=Application.Current.MainWindow.FontFamily;
              prg.Owner=Application.Current.MainWindow;
              if (prg.ShowDialog() == true)
              {
                Application.Current.MainWindow.Cursor = Cursors.Wait;
                ((UIElement)Application.Current.MainWindow.Content).IsEnabled = false;
            
                BackgroundWorker unzip = new BackgroundWorker();
                unzip.DoWork += OnUnzipUpdate;
                unzip.RunWorkerCompleted += OnUnzipUpdateCompleted;
                // The download dialog's Package value is passed as the zip path that OnUnzipUpdate
                // unpacks and then deletes.
                unzip.RunWorkerAsync(prg.Updater.Package);               
              }
           }
        }
        
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            // Owner must be set before the dialog is shown, as OnUpdateAvailable does; the dialog
            // is placed 48 units below the owner's top edge.
            Top = Owner.Top + 48;
            // The localized format receives the main window title as {0} and the offered version
            // as {1}.
            PART_Info.Text = string.Format(LocaleMgr.Instance.LookupString("AVAILABLE_FOR_UPDATE_inf"),
                                            Application.Current.MainWindow.Title, Version);
            try
            {
                // An invalid or missing readme URL is ignored, so the dialog still opens without
                // the details.
                PART_Details.Source = new Uri(ReadmeUrl);
            }
            catch { }
        }

        private static void OnCheckForUpdate(object sender, DoWorkEventArgs e)
        {
            // True for a check the user asked for, and only then are the up-to-date and error
            // messages shown; a silent check reports only an available update.
            bool bShowNoUpdateAvailable = (bool)e.Argument;
            try
            {
                var assembly = Assembly.GetEntryAssembly();
                var upgradeCode = System.Configuration.ConfigurationManager.AppSettings["UpgradeCode"];
                // The version sent to the updater comes from ComponentInfo, given the UpgradeCode
                // app setting and the entry assembly.
                string version4digits = ComponentInfo.GetProductVersion4Digits(upgradeCode, assembly);

                RenreRio.Updater ws = new RenreRio.Updater();
                ws.ProductID = System.Configuration.ConfigurationManager.AppSettings["UpdatePID"];
                ws.SoftwareID = System.Configuration.ConfigurationManager.AppSettings["UpdateSWID"];
                ws.UpdateType = System.Configuration.ConfigurationManager.AppSettings["UpdateType"];
                ws.Language = LocaleMgr.Instance.ThreeLetterCode.ToLower();
                ws.Version = version4digits;
                ws.OSVersion = Environment.OSVersion.VersionString;

                if (ws.CheckForUpdates() == true)
                {
                    // BeginInvoke queues the UI work on the dispatcher thread, because this method
                    // runs on a worker thread.
                    Application.Current.Dispatcher.BeginInvoke(new DelegateUpdateAvailable(OnUpdateAvailable),
                                                               ws.AvailableVersion, ws.ReadMeUrl);
                }
                else if (bShowNoUpdateAvailable == true)
                {
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new DelegateDisplayUpdateMsg(OnDisplayUpdateInfo), "SOFTWARE_UPTODATE_inf");
                }
            }
            catch
            {
                // Any exception thrown by the check is swallowed here and is shown only for a
                // user-requested check.
                if (bShowNoUpdateAvailable == true)
                {
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new DelegateDisplayUpdateMsg(OnDisplayUpdateError), "HTTP_ERROR_GENERIC_inf");
                }
            }
        }

        public static void CheckForUpdate(bool bShowNoUpdateAvailable)
        {
            BackgroundWorker checkupdate = new BackgroundWorker();
            checkupdate.DoWork += OnCheckForUpdate;
            checkupdate.RunWorkerAsync(bShowNoUpdateAvailable);
        }
        #endregion

        private void OnUpdateSoftware(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the modal dialog and makes ShowDialog return true.
            DialogResult=true;
        }
    }
}
