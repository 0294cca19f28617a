/*
 * Drives the tab for changing an existing drive password, removing password protection, or turning
 * off auto-unlock for the current user. Assigning Drive resets the form and loads the drive's
 * stored-password state and hint. The event handlers then enable the options and the update button
 * as the user types and checks boxes. OnUpdateSecurity applies each checked option through the
 * WdDrive calls, swallows most secondary failures and reports authentication failures in a message
 * box. HasStoredPassword asks the drive afresh on every read, and its change notifications go
 * through OnPropertyChanged.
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
    /// Interaction logic for ChangeSecutiryTab.xaml
    /// </summary>
    public partial class ChangeSecutiryTab : System.Windows.Controls.UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        #region CONSTRUCTOR

        public ChangeSecutiryTab()
        {
            InitializeComponent();
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            
            // Get User's Name
            string userName = String.Empty;
            try
            {
                // Any failure reading the directory display name is swallowed, leaving the empty
                // string so the fallback below applies.
                userName = UserPrincipal.Current.DisplayName;
            }
            catch
            {
            }
            // A null, empty or whitespace-only display name falls back to the logon name, so the
            // labels always get some name.
            if (String.IsNullOrWhiteSpace(userName))
            {
                userName = Environment.UserName;
            }

            // Update Checkbox for Autounlock Password
            PART_LabelAutoUnlock.Text = String.Format(LocaleMgr.Instance.LookupString("ENABLE_AUTO_UNLOCKING_lbl"), userName);
            // Each localized string is passed to String.Format with the user name as its single
            // argument, for both the enable and disable auto-unlock captions and tooltips.
            PART_LabelDisableAutoUnlock.Text = String.Format(LocaleMgr.Instance.LookupString("DISABLE_AUTO_UNLOCKING_lbl"), userName);
            PART_AutoUnlock.ToolTip = String.Format(LocaleMgr.Instance.LookupString("SELECTING_WILL_ENABLE_inf_tip"), userName);
            PART_DisableAutoUnlocking.ToolTip = String.Format(LocaleMgr.Instance.LookupString("SELECTING_WILL_DISABLE_inf_tip"), userName);
        }
        #endregion CONSTRUCTOR

        #region INotifyPropertyChanged Members

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(String name)
        {
            // The delegate is copied to a local before the null check, so a handler removed
            // between the check and the call cannot cause a null invocation.
            System.ComponentModel.PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion //INotifyPropertyChanged Members

        #region PROTECTED CONSTANTS

        /// <summary>
        /// With a minimum of 1, any non-empty password whose verify copy matches passes the length
        /// test.
        /// </summary>
        protected const UInt32 MinimumPasswordLength = 0x00000001; // minimum length of password

        #endregion PROTECTED CONSTANTS

        #region PROTECTED METHODS

        public Boolean HasStoredPassword
        {
            get
            {
                // The drive is queried on every read. Any exception, including the one raised when
                // no drive has been assigned yet, yields false.
                try
                {
                    Boolean useUI = true;
                    return _Drive.HasStoredPassword(useUI);
                }
                catch
                {
                }
                return false;
            }
            set
            {
                // The assigned value is ignored; setting the property only raises the change
                // notification so listeners re-read the getter.
                OnPropertyChanged("HasStoredPassword");
            }
        }
        #endregion PROTECTED METHODS

        #region PRIVATE MEMBERS

        /// <summary>
        /// Set only through the Drive setter; every handler and the HasStoredPassword getter act on
        /// whatever drive was assigned last.
        /// </summary>
        private WDDM.WdDrive _Drive;
        #endregion PRIVATE MEMBERS

        #region PUBLIC PROPERTIES

        public WDDM.WdDrive Drive
        {
            set
            {
                // The form is cleared before the drive is queried, so a drive that fails to report
                // a hint still leaves an empty hint and a disabled update button.
                _Drive = value;

                this.PART_PasswordInvalid.Visibility = System.Windows.Visibility.Hidden;
                this.PART_CurrentPassword.Password = String.Empty;
                this.PART_Password.Password = String.Empty;
                this.PART_Verify.Password = String.Empty;
                this.PART_ButtonUpdateSecurity.IsEnabled = false;
                this.PART_ExpanderHint.IsExpanded = false;
                this.PART_Hint.Text = String.Empty;

                if (null != _Drive)
                {
                    // Reading HasStoredPassword here queries the new drive, so the auto-unlock box
                    // shows the drive's actual state and not the previous drive's.
                    this.PART_AutoUnlock.IsChecked = HasStoredPassword;
                    try
                    {
                        String hint = this._Drive.GetPasswordHint();
                        // The hint may carry trailing NUL characters: "abc\0\0" gives index 3 and
                        // shows "abc"; with no NUL the index is -1 and the whole string is kept.
                        Int32 len = hint.IndexOf('\0');
                        this.PART_Hint.Text = hint.Substring(0, len < 0 ? hint.Length : len);
                    }
                    catch
                    {
                    }
                }
                // Raised even when the drive is null, so bound controls refresh after every
                // assignment.
                OnPropertyChanged("HasStoredPassword");
            }
        }
        #endregion PUBLIC PROPERTIES

        #region EVENT HANDLERS

        private void OnCurrentPasswordChanged(object sender, RoutedEventArgs e)
        {
            // The three option checkboxes become usable only once a current password has been
            // typed; all three depend on its length alone.
            this.PART_RemoveSecurity.IsEnabled = this.PART_DisableAutoUnlocking.IsEnabled = this.PART_ChangeSecurity.IsEnabled = (this.PART_CurrentPassword.Password.Length > 0);
            if (this.PART_CurrentPassword.Password.Length == 0)
            {
                // Clearing the current password also unchecks every option, so no action stays
                // selected without a password to authenticate it.
                this.PART_RemoveSecurity.IsChecked = this.PART_DisableAutoUnlocking.IsChecked = this.PART_ChangeSecurity.IsChecked = false;
            }
        }
        private void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            // The mismatch marker compares the two new-password boxes on each change; two empty
            // boxes count as a match.
            PART_Mismatch.Visibility = PART_Password.Password.Equals(PART_Verify.Password) ? Visibility.Hidden : Visibility.Visible;
            if (this.PART_ChangeSecurity.IsChecked.HasValue && this.PART_ChangeSecurity.IsChecked.Value)
            {
                // The button depends on the new passwords only when the change option is checked.
                // For example, "a" and "a" give length 1, which is at least 1, so it is enabled;
                // two empty boxes match but fail the length test.
                this.PART_ButtonUpdateSecurity.IsEnabled = (this.PART_Password.Password.Equals(PART_Verify.Password) && PART_Password.Password.Length >= MinimumPasswordLength);
            }
        }
        private void OnKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {                    
            PasswordBox passwordBox = sender as PasswordBox;
            // Shared by password and text boxes; the sender's type picks which length to compare
            // with its MaxLength, and a MaxLength of 0 means no limit, so no beep.
            TextBox textBox = sender as TextBox;

            if ((null != passwordBox) && passwordBox.MaxLength > 0)
            {
                if (passwordBox.Password.Length >= passwordBox.MaxLength)
                {
                    // Only sounds a beep at the limit; the handler does not mark the key as
                    // handled.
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
        /// <summary>
        /// Runs whenever an option is checked or unchecked, recomputing the update button from the
        /// current selection.
        /// </summary>
        private void OnChecked(object sender, RoutedEventArgs e)
        {
            // Enable set password according to which option is selected
            if (this.PART_ChangeSecurity.IsChecked.HasValue && this.PART_ChangeSecurity.IsChecked.Value)
            {
                this.PART_ButtonUpdateSecurity.IsEnabled = (this.PART_Password.Password.Equals(PART_Verify.Password) && PART_Password.Password.Length >= MinimumPasswordLength);
            }
            else
            {
                // Removing security or disabling auto-unlock needs no new password, so either
                // selection alone enables the button.
                this.PART_ButtonUpdateSecurity.IsEnabled = (this.PART_RemoveSecurity.IsChecked.HasValue && this.PART_RemoveSecurity.IsChecked.Value) || (this.PART_DisableAutoUnlocking.IsChecked.HasValue && this.PART_DisableAutoUnlocking.IsChecked.Value);
            }
        }
        /// <summary>
        /// The three options are tested one after another as separate checks, not as alternatives,
        /// so each checked option acts independently in this order.
        /// </summary>
        private void OnUpdateSecurity(object sender, RoutedEventArgs e)
        {
            // Initialize Security Failure to be displayed only when there is a password mismatch
            PART_PasswordInvalid.Visibility = Visibility.Hidden;
            
            // Check for Removal of password protection
            if ((this.PART_RemoveSecurity.IsChecked.HasValue && this.PART_RemoveSecurity.IsChecked.Value))
            {
                try
                {
                    // A false result and an exception both end in the same authentication-failed
                    // message titled with the remove-security label.
                    if (_Drive.RemovePassword(this.PART_CurrentPassword.Password))
                    {
                        try
                        {
                            // The two follow-up steps each have their own try block, so a failure
                            // setting DisableCDROM still lets the stored auto-unlock password be
                            // removed.
                            this._Drive.DisableCDROM = true;
                        }
                        catch
                        {
                        }
                        try
                        {
                            Boolean useUI = true;
                            this._Drive.RemoveEncryptedPassword(useUI);
                        }
                        catch
                        {
                        }
                    }
                    else
                    {
                        System.Windows.MessageBox.Show(System.Windows.Application.Current.MainWindow, LocaleMgr.Instance.LookupString("AUTHENTICATION_FAILED_inf"), LocaleMgr.Instance.LookupString("REMOVE_SECURITY_lbl"), MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                }
                catch
                {
                    System.Windows.MessageBox.Show(System.Windows.Application.Current.MainWindow, LocaleMgr.Instance.LookupString("AUTHENTICATION_FAILED_inf"), LocaleMgr.Instance.LookupString("REMOVE_SECURITY_lbl"), MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }

            // Check for Removal of Auto Unlock Password
            if ((this.PART_DisableAutoUnlocking.IsChecked.HasValue && this.PART_DisableAutoUnlocking.IsChecked.Value))
            {
                // This path needs only the selection, not the current password's value. The form
                // is cleared afterwards; a failed drive call keeps it and shows the failure message.
                Boolean useUI = true;
                try
                {
                    this._Drive.RemoveEncryptedPassword(useUI);
                }
                catch
                {
                    System.Windows.MessageBox.Show(System.Windows.Application.Current.MainWindow, LocaleMgr.Instance.LookupString("AUTHENTICATION_FAILED_inf"), System.Windows.Application.Current.MainWindow.Title, MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }
                this.PART_CurrentPassword.Password = String.Empty;
                this.PART_Password.Password = String.Empty;
                this.PART_Verify.Password = String.Empty;
                this.PART_NewHint.Text = String.Empty;
                this.PART_ButtonUpdateSecurity.IsEnabled = false;
            }
            // Check for setting a password
            if ((this.PART_ChangeSecurity.IsChecked.HasValue && this.PART_ChangeSecurity.IsChecked.Value))
            {
                // Changing the password proceeds only when the drive reports a PasswordLength of
                // 32; the checkbox state, hint and new password are captured before the drive
                // call.
                if (32 == this._Drive.PasswordLength)
                {
                    Boolean autoUnlock = this.PART_AutoUnlock.IsChecked.HasValue && PART_AutoUnlock.IsChecked.Value;
                    try
                    {
                        String hint = this.PART_NewHint.Text;
                        String password = this.PART_Password.Password;
                        // The current password authenticates the change; only a true result leads
                        // to the hint, auto-unlock and form-reset steps below.
                        if (_Drive.ChangePassword(this.PART_CurrentPassword.Password, this.PART_Password.Password))
                        {
                            try
                            {
                                // The on-screen hint is updated only after the drive accepts the
                                // new hint, and a failure leaves the old text shown.
                                this._Drive.SetPasswordHint(hint);
                                this.PART_Hint.Text = hint;
                            }
                            catch
                            {
                            }
                            try
                            {
                                Boolean useUI = true;
                                // An unchecked auto-unlock box removes any stored password, so the
                                // stored copy never keeps the old password after a change.
                                if (autoUnlock)
                                {
                                    this._Drive.StoreEncryptedPassword(password, useUI);
                                }
                                else
                                {
                                    this._Drive.RemoveEncryptedPassword(useUI);
                                }
                            }
                            catch
                            {
                            }

                            this.PART_CurrentPassword.Password = String.Empty;
                            this.PART_Password.Password = String.Empty;
                            this.PART_Verify.Password = String.Empty;
                            this.PART_NewHint.Text = String.Empty;
                            this.PART_ButtonUpdateSecurity.IsEnabled = false;
                            // Re-read from the drive, so the box reflects what was actually stored
                            // even if the store or remove call failed silently.
                            this.PART_AutoUnlock.IsChecked = HasStoredPassword;
                            System.Windows.MessageBox.Show(System.Windows.Application.Current.MainWindow, LocaleMgr.Instance.LookupString("CHANGE_SECURITY_IS_SET_inf"), System.Windows.Application.Current.MainWindow.Title, MessageBoxButton.OK, MessageBoxImage.Information);
                        }
                        else
                        {
                            // Both a rejected change and an exception show the invalid-password
                            // marker together with the authentication-failed message.
                            PART_PasswordInvalid.Visibility = Visibility.Visible;
                            System.Windows.MessageBox.Show(System.Windows.Application.Current.MainWindow, LocaleMgr.Instance.LookupString("AUTHENTICATION_FAILED_inf"), System.Windows.Application.Current.MainWindow.Title, MessageBoxButton.OK, MessageBoxImage.Hand);
                        }
                    }
                    catch
                    {
                        PART_PasswordInvalid.Visibility = Visibility.Visible;
                        System.Windows.MessageBox.Show(System.Windows.Application.Current.MainWindow, LocaleMgr.Instance.LookupString("AUTHENTICATION_FAILED_inf"), System.Windows.Application.Current.MainWindow.Title, MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                }
                else
                {
                    // A PasswordLength of 0 ends the update silently; any other length other than
                    // 32 shows the encryption error message instead.
                    if (this._Drive.PasswordLength == 0)
                    {
                        return;
                    }
                    System.Windows.MessageBox.Show(System.Windows.Application.Current.MainWindow, LocaleMgr.Instance.LookupString("GENERIC_ERROR_NO128BITENCRYPTION"), System.Windows.Application.Current.MainWindow.Title, MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
        }
        #endregion EVENT HANDLERS
    }
}
