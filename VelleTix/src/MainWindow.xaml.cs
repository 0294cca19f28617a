using System;
using System.Configuration;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Xml;
using WDControls;
using WDDM;

namespace VelleTix
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml: the drives, the tabs that work on the chosen one,
    /// and help, about and the update check.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            // Every message box of the program shows this title.
            Title = ConfigurationManager.AppSettings["ProductName"];
            PART_Drives.ItemsSource = WdDrive.GetDrives();
            PART_Drives.SelectedIndex = 0;
        }

        private void OnDriveSelected(object sender, SelectionChangedEventArgs e)
        {
            WdDrive drive = PART_Drives.SelectedItem as WdDrive;
            PART_Diagnostics.Drive = drive;
            PART_DriveErase.Drive = drive;
            PART_SetSecurity.Drive = drive;
            PART_ChangeSecurity.Drive = drive;
        }

        /// <summary>
        /// Reached by F1, the Help button and a dialog's title bar help button.
        /// </summary>
        private void OnHelp(object sender, ExecutedRoutedEventArgs e)
        {
            HelpWindow.OnDisplayHelpWindow(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Help.html"));
        }

        /// <summary>
        /// The about box's links take their addresses from About.xml beside the program.
        /// </summary>
        private void OnAbout(object sender, RoutedEventArgs e)
        {
            XmlDataProvider provider = new XmlDataProvider();
            provider.Document = new XmlDocument();
            provider.Document.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "About.xml"));
            AboutDlg dlg = new AboutDlg(provider);
            dlg.FontFamily = FontFamily;
            dlg.Owner = this;
            dlg.ShowDialog();
        }

        private void OnCheckForUpdates(object sender, RoutedEventArgs e)
        {
            SoftwareUpdateDlg.CheckForUpdate(true);
        }
    }
}
