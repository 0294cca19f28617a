/*
 * Drives the tab for putting a first password on a drive, with an optional hint and optional
 * auto-unlock for the current user. Assigning Drive clears the form, and every password edit
 * updates the mismatch marker and raises IsPasswordVerified so listeners can re-read it.
 * OnSaveSecurity then sets the password through the drive. After that, it stores the hint and, if
 * asked, an encrypted copy for auto-unlock. It reports the outcome in a message box.
 */
using System;
using System.ComponentModel;
using System.DirectoryServices.AccountManagement;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using LormeVia;
using System.DirectoryServices;

namespace WDDriveSecurity
{
    /// <summary>
    /// Interaction logic for SetSecurityTab.xaml
    /// </summary>
    public partial class SetSecurityTab : System.Windows.Controls.UserControl, System.ComponentModel.INotifyPropertyChanged
    {
         #region CONSTRUCTOR

        public SetSecurityTab()
        {
            InitializeComponent();
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            // Get User's Name
            String userName = String.Empty;
            try
            {
                // Any failure reading the directory display name is swallowed, and a blank result
                // falls back to the logon name below.
                userName = UserPrincipal.Current.DisplayName;
            }
            catch
            {
            }
            if (String.IsNullOrWhiteSpace(userName))
            {
                userName = Environment.UserName;
            }

            // Update Checkbox for Autounlock Password
            PART_LabelAutoUnlock.Text = String.Format(LocaleMgr.Instance.LookupString("ENABLE_AUTO_UNLOCKING_lbl"), userName);
            PART_AutoUnlock.ToolTip = String.Format(LocaleMgr.Instance.LookupString("SELECTING_WILL_ENABLE_inf_tip"), userName);
        }
     
        #endregion CONSTRUCTOR

        #region INotifyPropertyChanged Members

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(String name)
        {
            System.ComponentModel.PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler)
            {
                handler (this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion //INotifyPropertyChanged Members

        #region PROTECTED CONSTANTS

        /// <summary>
        /// With a minimum of 1, any non-empty matching pair of passwords is accepted by
        /// IsPasswordVerified.
        /// </summary>
        protected const UInt32 MinimumPasswordLength = 0x00000001; // minimum length of password

        #endregion PROTECTED CONSTANTS

        #region PUBLIC PROPERTIES

        public Boolean IsPasswordVerified
        {
            get
            {
                // True only when both boxes match and are non-empty: "x" and "x" pass, two empty
                // boxes fail on length, and "x" and "y" fail on equality.
                return PART_Password.Password.Equals(PART_Verify.Password) && PART_Password.Password.Length >= MinimumPasswordLength;                    
            }
        }
        public WDDM.WdDrive Drive
        {
            set
            {
                // Every assignment resets the whole form, including the acknowledgement and
                // auto-unlock boxes, whether the value is null or not.
                _Drive = value;

                this.PART_IUnderstand.IsChecked = false;
                this.PART_Password.Password = String.Empty;
                this.PART_Verify.Password = String.Empty;
                this.PART_Hint.Text = String.Empty;
                this.PART_AutoUnlock.IsChecked = false;

                // Raised after the boxes are cleared, so listeners see the verified state turn
                // false.
                OnPropertyChanged("IsPasswordVerified");
            }
        }
        #endregion PUBLIC PROPERTIES

        #region PRIVATE MEMBERS

        private WDDM.WdDrive _Drive;
        #endregion PRIVATE MEMBERS
        #region EVENT HANDLERS

        private void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            PART_Mismatch.Visibility = PART_Password.Password.Equals(PART_Verify.Password) ? Visibility.Hidden : Visibility.Visible;
            // Raised on every edit of either box so the verified state is re-read as the user
            // types.
            OnPropertyChanged("IsPasswordVerified");
        }
        private void OnKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // The sender's type picks which length to compare with its MaxLength; a MaxLength of 0
            // means no limit. At the limit it only beeps and does not mark the key as handled.
            PasswordBox passwordBox = sender as PasswordBox;
            TextBox textBox = sender as TextBox;

            if ((null != passwordBox) && passwordBox.MaxLength > 0)
            {
                if (passwordBox.Password.Length >= passwordBox.MaxLength)
                {
                    Microsoft.VisualBasic.Interaction.Beep();
                    return;
                }
            }
            else if ((null != textBox) && textBox.MaxLength > 0)
            {
                if (textBox.Text.Length >= textBox.MaxLength)
                {
                    Microsoft.VisualBasic.Interaction.Beep();
                    return;
                }
            }
		}
        private void OnSaveSecurity(object sender, RoutedEventArgs e)
        {
            try
            {
                // Every drive call here sits inside the outer try, so an exception from any of
                // them, including reading PasswordLength, ends in the not-set message.
                if (32 == this._Drive.PasswordLength)
                {
                    // Holds the auto-unlock checkbox state; it is both the condition for storing
                    // the password and the flag passed to StoreEncryptedPassword.
                    Boolean useUI = this.PART_AutoUnlock.IsChecked.HasValue && PART_AutoUnlock.IsChecked.Value;
                    String hint = this.PART_Hint.Text; 
                    String password = this.PART_Password.Password;
                    // Set before SetPassword is called, so it is changed even when the password is
                    // then rejected.
                    this._Drive.DisableCDROM = false;
                    if (_Drive.SetPassword(this.PART_Password.Password))
                    {
                        // Hint and auto-unlock storage each fail silently in their own try block,
                        // so the success message still appears if either fails.
                        try
                        {
                            this._Drive.SetPasswordHint(hint);
                        }
                        catch
                        {
                        }
                        try
                        {
                            if (useUI)
                            {
                                this._Drive.StoreEncryptedPassword(password, useUI);
                            }
                        }
                        catch
                        {
                        }

                        System.Windows.MessageBox.Show(System.Windows.Application.Current.MainWindow, LocaleMgr.Instance.LookupString("CHANGE_SECURITY_IS_SET_inf"), System.Windows.Application.Current.MainWindow.Title, MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                    else
                    {
                        System.Windows.MessageBox.Show(System.Windows.Application.Current.MainWindow, LocaleMgr.Instance.LookupString("CHANGE_SECURITY_IS_NOT_SET_inf"), System.Windows.Application.Current.MainWindow.Title, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                else if (this._Drive.PasswordLength == 0)
                {
                    // A PasswordLength of 0 counts as a failure to set security, while any length
                    // other than 0 or 32 gets the encryption error instead.
                    System.Windows.MessageBox.Show(System.Windows.Application.Current.MainWindow, LocaleMgr.Instance.LookupString("CHANGE_SECURITY_IS_NOT_SET_inf"), System.Windows.Application.Current.MainWindow.Title, MessageBoxButton.OK, MessageBoxImage.Error);
                }
                else
                {
                    System.Windows.MessageBox.Show(System.Windows.Application.Current.MainWindow, LocaleMgr.Instance.LookupString("GENERIC_ERROR_NO128BITENCRYPTION"), System.Windows.Application.Current.MainWindow.Title, MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            catch
            {
                // Any exception from the drive calls above is reported with the same not-set
                // message as a rejected password.
                System.Windows.MessageBox.Show(System.Windows.Application.Current.MainWindow, LocaleMgr.Instance.LookupString("CHANGE_SECURITY_IS_NOT_SET_inf"), System.Windows.Application.Current.MainWindow.Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        #endregion EVENT HANDLERS
    }
}
