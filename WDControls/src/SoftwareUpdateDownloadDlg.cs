/*
 * A WPF window that looks for a software update when it initializes and, if one exists, downloads
 * it while showing progress. The updater is configured from app settings, the entry assembly's
 * file version, the current locale and the OS version. Progress events from the updater are posted
 * to the dispatcher, which updates the bar on the UI thread. The Cancel flag set by the cancel
 * button is handed back to the updater through each progress event. When there is no update, or
 * any step throws, a message is shown and Close is queued.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using RenreRio;

namespace WDControls
{
    /// <summary>
    /// Interaction logic for SoftwareUpdateDownloadDlg.xaml
    /// </summary>
    public partial class SoftwareUpdateDownloadDlg : Window
    {
        public SoftwareUpdateDownloadDlg()
        {
            InitializeComponent();
            Cancel = false;
        }

        public Updater Updater { get; private set; }
        public Boolean Cancel { get; private set; }
        public delegate void DelegateUpdateProgress(UInt64 percent);

        private void OnUpdateProgress(UpdateProgressEventArgs e)
        {
            // Tells the updater on every callback whether the user has cancelled; once cancelled,
            // no further UI updates are posted.
            e.Cancel = Cancel;
            if (!Cancel) {
                try {
                    //Have to do this because the SoftwareUpdate api has to run in a background thread
                    Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new DelegateUpdateProgress(OnUpdateProgress), e.Percent);
                } catch {
                }
            }
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            PART_Progress.Value = 0;
            try
            {
                Updater = new Updater();
                System.Reflection.Assembly assm = System.Reflection.Assembly.GetEntryAssembly();
                // Indexing [0] needs the entry assembly to carry an AssemblyFileVersionAttribute;
                // without one the exception is caught below and the dialog closes.
                System.Reflection.AssemblyFileVersionAttribute fileVersion = assm.GetCustomAttributes(typeof(System.Reflection.AssemblyFileVersionAttribute), false)[0] as System.Reflection.AssemblyFileVersionAttribute;
                Updater.ProductID = System.Configuration.ConfigurationManager.AppSettings["UpdatePID"];
                Updater.SoftwareID = System.Configuration.ConfigurationManager.AppSettings["UpdateSWID"];
                Updater.UpdateType = System.Configuration.ConfigurationManager.AppSettings["UpdateType"];
                Updater.Language = LormeVia.LocaleMgr.Instance.ThreeLetterCode.ToLower();
                Updater.Version = fileVersion.Version;
                Updater.OSVersion = Environment.OSVersion.VersionString;
                Updater.UpdateProgress += new UpdateProgressDelegate(OnUpdateProgress);
                if (Updater.CheckForUpdates())
                {
                    // Splitting on both separators keeps the last segment as the file name, e.g.
                    // "dl/pkg\setup.exe" gives "setup.exe"; a path made only of separators hides
                    // the label.
                    String[] parts = Updater.Package.Split(new Char[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);
                    if (parts.Length > 0)
                    {
                        PART_File.Text = parts[parts.Length - 1];
                    }
                    else
                    {
                        PART_File.Visibility = Visibility.Collapsed;
                    }
                    // Runs only when an update exists; otherwise the user is told that the
                    // software is up to date and the dialog closes once shown.
                    Updater.DownloadUpdate();
                }
                else
                {
                    SoftwareUpdateDlg.OnDisplayUpdateInfo("SOFTWARE_UPTODATE_inf");
                    // BeginInvoke queues Close so it runs after OnInitialized has returned.
                    Dispatcher.BeginInvoke(new Action(Close));
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(Application.Current.MainWindow, ex.Message, Application.Current.MainWindow.Title, MessageBoxButton.OK, MessageBoxImage.Hand);
                Dispatcher.BeginInvoke(new Action(Close));
            }
        }

        private void OnUpdateProgress(UInt64 percent)
        {
            PART_Progress.Value = percent;
            // Only exactly 100 sets DialogResult, which closes a window shown with ShowDialog.
            if (100 == percent) {
                DialogResult = true;
            }
        }

        private void OnCancel(object sender, RoutedEventArgs e)
        {
            // Only sets the flag; the updater sees it at its next progress event.
            Cancel = true;
        }
    }
}
