/*
 * Modal folder picker that lists fixed drives in a tree and loads subfolders only when a node is
 * first expanded. On load it walks the tree to preselect a stored path. The tree's
 * SelectedValuePath string holds the current folder: selection changes write into it and
 * SelectedFolder reads it back. The SelectedFolder setter instead stores the path to preselect on
 * the next PopulateFolders. Making a new folder opens a child dialog and, on success, rebuilds the
 * tree with the new folder selected.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Text;

namespace DalreZo
{
    /// <summary>
    /// Interaction logic for FolderBrowser.xaml
    /// </summary>
    public partial class FolderBrowser : Window, INotifyPropertyChanged
    {
        public FolderBrowser(string appName)
        {
            InitializeComponent();
            // The ShowNewFolder setter touches PART_buttonMakeNew, so it can only run after
            // InitializeComponent.
            ShowNewFolder = false;
            if (!string.IsNullOrEmpty(appName))
            {
                Title = appName + " " + Title;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }


        private bool _ShowNewFolder;
        public bool ShowNewFolder
        {
            get { return _ShowNewFolder; }
            set
            {
                _ShowNewFolder = value;
                // Hidden rather than Collapsed keeps the button's layout space.
                PART_buttonMakeNew.Visibility = _ShowNewFolder ? Visibility.Visible : Visibility.Hidden;
            }
        }

        private string _SelectedFolder;
        public string SelectedFolder
        {
            // The getter and setter use different storage. The getter returns the folder currently
            // chosen in the tree, while the setter only records the folder to select when the tree
            // is next populated.
            get { return PART_Folders.SelectedValuePath; }
            set { _SelectedFolder = value; }
        }

        protected bool _isGettingInfo = false;
        public bool IsGettingInfo
        {
            get { return _isGettingInfo; }
            set 
            { 
                _isGettingInfo = value; 
                OnPropertyChanged("IsGettingInfo");
            }
        }

        #region Event Handlers

        private void OnInitialized(object sender, EventArgs e)
        {
            // Requires Application.Current.MainWindow to be set. The dialog takes its font and
            // data context and is owned by it.
            FontFamily = Application.Current.MainWindow.FontFamily;
            DataContext = Application.Current.MainWindow.DataContext;
            Owner = Application.Current.MainWindow;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            PopulateFolders();
        }

        #endregion

        #region Event Handlers

        private void PopulateFolders()
        {
            try
            {
                IsGettingInfo = true;
                PART_Folders.Items.Clear();
                DriveInfo[] drives = DriveInfo.GetDrives();
                foreach (DriveInfo drive in drives)
                {
                    DriveType driveType = drive.DriveType;
                    // Only fixed drives are listed; removable, network and optical drives are left
                    // out.
                    if (driveType == DriveType.Fixed)
                    {
                        TreeViewItem driveItem = new TreeViewItem();
                        DirectoryInfo dirInfoDrive = new DirectoryInfo(drive.Name);
                        driveItem.Header = dirInfoDrive;
                        PART_Folders.Items.Add(driveItem);
                        // A null child is a placeholder that makes the node expandable.
                        // OnItemExpanded swaps in the real subfolders. A root that cannot be
                        // listed stays in the tree without one.
                        try
                        {
                            if (dirInfoDrive.GetDirectories().Length > 0)
                            {
                                driveItem.Expanded += OnItemExpanded;
                                driveItem.Items.Add(null);
                            }
                        }
                        catch { }
                    }
                }

                try
                {
                    // Example: "C:\Users\Me" yields the tokens "C:\", "Users\" and "Me\". Each
                    // pass matches the accumulated prefix ("C:\", then "C:\Users\", then
                    // "C:\Users\Me\") against one tree level.
                    string[] tokens = Tokenize(_SelectedFolder);
                    StringBuilder sb = new StringBuilder();
                    ItemCollection currentItems = PART_Folders.Items;
                    foreach (string token in tokens)
                    {
                        sb.Append(token);
                        PART_Folders.SelectedValuePath = sb.ToString();
                        TreeViewItem selected = null;
                        foreach (TreeViewItem item in currentItems)
                        {
                            DirectoryInfo di = item.Header as DirectoryInfo;
                            if (String.Compare(di.FullName.TrimEnd(Path.DirectorySeparatorChar), PART_Folders.SelectedValuePath.TrimEnd(Path.DirectorySeparatorChar), true) == 0)
                            {
                                selected = item;
                                break;
                            }
                        }
                        // If no node matches, selected is null, and the exception here ends the
                        // walk in the catch with the deepest matched node still selected. A null
                        // _SelectedFolder ends the walk the same way inside Tokenize.
                        selected.IsSelected = true;
                        // Expanding fires OnItemExpanded, which replaces the placeholder with the
                        // real subfolders, so the next token can find its node in selected.Items.
                        selected.IsExpanded = true;
                        currentItems = selected.Items;
                        selected.BringIntoView();
                    }
                }
                catch { }
                // Restores the stored path, overwriting the prefixes written during the walk and
                // the values written by the selection events it triggered.
                PART_Folders.SelectedValuePath = _SelectedFolder;
            }
            finally
            {
                IsGettingInfo = false;
            }
        }

        private void OnItemExpanded(object sender, RoutedEventArgs e)
        {
            TreeViewItem item = (TreeViewItem)sender;
            DirectoryInfo dirInfo = item.Header as DirectoryInfo;
            try
            {
                // Detaching first means each node loads its children once; later expansions reuse
                // the children already added.
                item.Expanded -= OnItemExpanded;
                item.Items.Clear();
                DirectoryInfo[] dirInfos = dirInfo.GetDirectories();
                foreach (DirectoryInfo dirInfoChild in dirInfos)
                {
                    try
                    {
                        TreeViewItem dirItem = new TreeViewItem();
                        dirItem.Header = dirInfoChild;
                        // A subfolder whose own listing throws is left out of the tree entirely,
                        // whereas an unreadable drive root is kept.
                        if (dirInfoChild.GetDirectories().Length > 0)
                        {
                            dirItem.Expanded += OnItemExpanded;
                            dirItem.Items.Add(null);
                        }
                        item.Items.Add(dirItem);
                    }
                    catch { }
                }
            }
            catch { }

        }

        private void OnSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // NewValue can be null, for example when the items are cleared; the resulting
            // exception is swallowed.
            TreeViewItem item = (TreeViewItem)e.NewValue;
            try
            {
                if (item.IsSelected)
                {
                    DirectoryInfo dirInfo = item.Header as DirectoryInfo;
                    PART_Folders.SelectedValuePath = dirInfo.FullName;
                    // Drive roots already end in a separator and other folders get one appended,
                    // so "C:\Users" is stored as "C:\Users\".
                    if (!PART_Folders.SelectedValuePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                    {
                        PART_Folders.SelectedValuePath += Path.DirectorySeparatorChar;
                    }
                }
            }
            catch { }
        }

        private void OnOK(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window shown with ShowDialog and makes that call
            // return true.
            DialogResult = true;

        }

        /// <summary>
        /// Splits a path into one token per level, each ending in a separator, so that
        /// concatenating them in order rebuilds the path one level at a time.
        /// </summary>
        private string[] Tokenize(string path)
        {
            List<string> tokens = new List<string>();
            // Splitting on '?' as well drops the "\\?\" prefix, so the first part of
            // "\\?\UNC\server\share" is "UNC".
            string[] parts = path.Split(new char[] { Path.DirectorySeparatorChar, '?' }, StringSplitOptions.RemoveEmptyEntries);
            int i, n;
            for (i = 0, n = parts.Length; i < n; i++)
            {
                if (i == 0 && string.Compare(parts[i], "UNC", true) == 0)
                {
                    if (i + 1 < n)
                    {
                        // Example: "\\?\UNC\server\share\dir" yields "\\?\UNC\server\", "share\"
                        // and "dir\". The server name is folded into the first token and then
                        // skipped by the extra increment.
                        tokens.Add(string.Format("{0}{0}?{0}{1}{0}{2}{0}", Path.DirectorySeparatorChar, parts[i], parts[i + 1]));
                    }
                    i++;
                }
                else if (i == 0 && parts[i].StartsWith("Volume", StringComparison.OrdinalIgnoreCase))
                {
                    tokens.Add(string.Format("{0}{0}?{0}{1}{0}", Path.DirectorySeparatorChar, parts[i]));
                }
                else
                {
                    tokens.Add(string.Format("{0}{1}", parts[i], Path.DirectorySeparatorChar));
                }
            }

            return tokens.ToArray();
        }

        private void OnMakeNew(object sender, RoutedEventArgs e)
        {
            // The new folder is created under the folder currently selected in the tree.
            FolderBrowserMakeNewFolder fbNewFolder = new FolderBrowserMakeNewFolder(Title, PART_Folders.SelectedValuePath);
            fbNewFolder.Owner = this;
            fbNewFolder.Icon = Icon;
            bool? result = fbNewFolder.ShowDialog();
            if (result.HasValue && result.Value)
            {
                SelectedFolder = fbNewFolder.NewFolderPath;
                // Rebuilding with the new path stored makes the walk select and reveal the new
                // folder.
                PopulateFolders();
            }
        }

        #endregion
    }
}
