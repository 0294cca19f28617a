/*
 * Dialog that asks for a folder name and creates that folder under a given parent path. It reports
 * the result through NewFolderName and NewFolderPath. A blank name or a failed creation keeps the
 * dialog open.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using LormeVia;

namespace DalreZo
{
    /// <summary>
    /// Interaction logic for FolderBrowserMakeNewFolder.xaml
    /// </summary>
    public partial class FolderBrowserMakeNewFolder : Window
    {
        public FolderBrowserMakeNewFolder(string title, string parentPath)
        {
            InitializeComponent();
            Title = title;
            ParentPath = parentPath;
            // The label text from XAML is used as a format string, with the parent path as its
            // argument.
            PART_lblNewFolder.Text = string.Format(PART_lblNewFolder.Text, ParentPath);
        }

        public string NewFolderName { get; private set; }
        public string NewFolderPath { get; private set; }

        private string ParentPath { get; set; }

        #region Event Handlers

        private void OnInitialized(object sender, EventArgs e)
        {
            FontFamily = Application.Current.MainWindow.FontFamily;
            DataContext = Application.Current.MainWindow.DataContext;
            // Focusing the box and selecting all its text lets the user type over any default name
            // at once.
            PutFocus();
        }

        private void PutFocus()
        {
            PART_tbxNewFolder.Focus();
            PART_tbxNewFolder.SelectAll();
        }

        private void OnOK(object sender, RoutedEventArgs e)
        {
            try
            {
                NewFolderName = PART_tbxNewFolder.Text;
                if (String.IsNullOrWhiteSpace(NewFolderName))
                {
                    MessageBox.Show(this, LocaleMgr.Instance.LookupString("MAKENEWFOLDER_ENTERFOLDERNAME_inf"), Title, MessageBoxButton.OK, MessageBoxImage.Error);
                    PutFocus();
                    return;
                }

                string path = Path.Combine(ParentPath, NewFolderName);
                // CreateDirectory also succeeds when the folder already exists, so an existing
                // name is accepted and returned.
                Directory.CreateDirectory(path);
                NewFolderPath = path;
                // NewFolderPath is set only after creation succeeds, just before DialogResult
                // closes the dialog.
                this.DialogResult = true;
            }
            catch (Exception ex)
            {
                // The error is shown through the dispatcher after this handler returns, and the
                // dialog stays open with DialogResult unset.
                this.Dispatcher.BeginInvoke(new WindowHelper.DelegateShowException(WindowHelper.ShowException), ex);
            }
        }

        #endregion
    }
}
