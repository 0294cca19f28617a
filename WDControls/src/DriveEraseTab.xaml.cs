/*
 * Provides the drive-erase tab. Setting Drive resets the confirmation checkbox and shows a lockout
 * notice when the drive's unlock limit is exceeded. OnEraseDrive disables the main window and
 * hands the current drive to a BackgroundWorker. Its OnDriveErase dismounts each volume and runs
 * an external formatter process, storing an integer code or the caught exception as the result.
 * OnDriveEraseCompleted then restores the window, clears the drive's locked flag and maps that
 * result to a localized message box.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Diagnostics;
using System.ComponentModel;
using LormeVia;
using DalreZo;
using WDDM;

namespace WDControls
{
	/// <summary>
	/// Interaction logic for DriveEraseTab.xaml
	/// </summary>
	public partial class DriveEraseTab : UserControl
	{
		WdDrive _Drive;
		string SerialNumber { get; set; }

		public DriveEraseTab()
		{
			InitializeComponent();
		}

		public WdDrive Drive
		{
			// Write-only. Each assignment, including null, unticks PART_IUnderstand and hides both
			// lockout panels before deciding whether to show one.
			set
			{
				_Drive = value;
				PART_IUnderstand.IsChecked = false;
				PART_LockedOut.Visibility = Visibility.Hidden;
				PART_LockedOut_MYBOOK.Visibility = Visibility.Hidden;
				if (_Drive != null)
				{
					// Any exception from querying the drive is swallowed, leaving both lockout
					// panels hidden.
					try
					{
						if (_Drive.IsUnlocksExceeded)
						{
							// The match is case-sensitive, and any device name without "Passport"
							// gets the MYBOOK panel.
							if (_Drive.DeviceName.Contains("Passport"))
							{
								PART_LockedOut.Visibility = Visibility.Visible;
							}
							else
							{
								PART_LockedOut_MYBOOK.Visibility = Visibility.Visible;
							}
						}
					}
					catch { }
				}
			}
		}

		/// <summary>
		/// Runs on the worker thread, so it uses only the drive passed as argument and no controls.
		/// A null argument throws at drive.SerialNumber, and that exception becomes the result.
		/// </summary>
		private void OnDriveErase(object sender, DoWorkEventArgs e)
		{
			WdDrive drive = e.Argument as WdDrive;
			Process process = null;
			try
			{
				SerialNumber = drive.SerialNumber;
				// Each volume letter is locked and dismounted before formatting. The first one
				// returning 30 stops with result 30, which the completion handler reports as drive
				// in use.
				foreach (char c in drive.DriveLetters)
				{
					if (IOWrapper.LockAndDismountVolume(c) == 30)
					{
						e.Result = 30;
						return;
					}
				}

				process = new Process();
				process.StartInfo.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
				process.StartInfo.FileName = "DALMEVIA Quick Formatter.exe";
				// For example, "QuickFormat <id> <name>" when DriveSecurity() is false, otherwise
				// "EraseDrive <id> <name>".
				process.StartInfo.Arguments = string.Format("{0} {1} {2}", drive.DriveSecurity() ? "EraseDrive" : "QuickFormat", drive.DeviceUniqueId, drive.DeviceName);
				process.StartInfo.CreateNoWindow = true;
				process.Start();
				// Waits up to 120000 ms (two minutes). On timeout the process is killed and 31 is
				// reported; otherwise the formatter's exit code becomes the result.
				if (!process.WaitForExit(120000))
				{
					process.Kill();
					e.Result = 31;
				}
				else
				{
					e.Result = process.ExitCode;
				}
			}
			catch (Exception ex)
			{
				e.Result = ex;
			}
			finally
			{
				if (process != null)
				{
					process.Dispose();
				}
			}
		}

		/// <summary>
		/// Raised on the UI thread after OnDriveErase. It restores the cursor and re-enables the
		/// content disabled by OnEraseDrive, whatever the result.
		/// </summary>
		private void OnDriveEraseCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			Application.Current.MainWindow.Cursor = null;
			((UIElement)Application.Current.MainWindow.Content).IsEnabled = true;
			PART_IUnderstand.IsChecked = false;

			try
			{
				if (_Drive != null)
				{
					_Drive.IsDriveLocked = false;
				}
			}
			catch
			{ }

			if (e.Result is Int32)
			{
				switch ((Int32)e.Result)
				{
					// Exit codes 1 and 2 finish without any message.
					case 1:
					case 2:
						{
							break;
						}
					// On success RemoveEncryptedPassword(true) is called on the current _Drive
					// field, ignoring any failure, before the confirmation is shown.
					case 0:
						{
							try
							{
								//Remove encrypted password
								bool isErase = true;
								_Drive.RemoveEncryptedPassword(isErase);
							}
							catch { }

							MessageBox.Show(Application.Current.MainWindow, LocaleMgr.Instance.LookupString("DRIVE_IS_ERASED_prg"), Application.Current.MainWindow.Title, MessageBoxButton.OK, MessageBoxImage.Information);
							break;
						}
					case 3:
					case 4:
						{
							MessageBox.Show(Application.Current.MainWindow, LocaleMgr.Instance.LookupString("FORMATTER_LABEL_FORMATFAILED_FORMAT"),
								Application.Current.MainWindow.Title, MessageBoxButton.OK, MessageBoxImage.Error);
							break;
						}
					case 5:
						{
							MessageBox.Show(Application.Current.MainWindow, LocaleMgr.Instance.LookupString("GENERIC_ERROR_ERASEDRIVE"),
								Application.Current.MainWindow.Title, MessageBoxButton.OK, MessageBoxImage.Error);
							break;
						}

					case 6:
						{
							MessageBox.Show(Application.Current.MainWindow, LocaleMgr.Instance.LookupString("GENERIC_ERROR_DRIVEINUSE"),
								Application.Current.MainWindow.Title, MessageBoxButton.OK, MessageBoxImage.Error);
							break;
						}
					case 7:
						{
							MessageBox.Show(Application.Current.MainWindow, LocaleMgr.Instance.LookupString("FORMATTER_LABEL_FORMATFAILED_FIRMWARE"),
								Application.Current.MainWindow.Title, MessageBoxButton.OK, MessageBoxImage.Error);
							break;
						}
					case 8:
						{
							MessageBox.Show(Application.Current.MainWindow, LocaleMgr.Instance.LookupString("FORMATTER_LABEL_FORMATFAILED_CHANGE"),
								Application.Current.MainWindow.Title, MessageBoxButton.OK, MessageBoxImage.Error);
							break;
						}

					// Set by OnDriveErase when a volume could not be dismounted, and shares the
					// drive-in-use text with exit code 6.
					case 30:
						{
							MessageBox.Show(Application.Current.MainWindow, LocaleMgr.Instance.LookupString("GENERIC_ERROR_DRIVEINUSE"),
								Application.Current.MainWindow.Title, MessageBoxButton.OK, MessageBoxImage.Error);
							break;
						}
					// Timeout code from OnDriveErase, shown with the same generic erase error as
					// code 5 and unknown codes.
					case 31:
						{
							MessageBox.Show(Application.Current.MainWindow, LocaleMgr.Instance.LookupString("GENERIC_ERROR_ERASEDRIVE"),
								Application.Current.MainWindow.Title, MessageBoxButton.OK, MessageBoxImage.Error);
							break;
						}
					default:
						{
							MessageBox.Show(Application.Current.MainWindow, LocaleMgr.Instance.LookupString("GENERIC_ERROR_ERASEDRIVE"),
								Application.Current.MainWindow.Title, MessageBoxButton.OK, MessageBoxImage.Error);
							break;
						}
				}
			}
			else if (e.Result is Exception)
			{
				// Exceptions caught in OnDriveErase are shown with their own message text.
				MessageBox.Show(Application.Current.MainWindow, (e.Result as Exception).Message,
					Application.Current.MainWindow.Title, MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}

		/// <summary>
		/// Disabling the main window content blocks input until OnDriveEraseCompleted re-enables
		/// it. Passing _Drive as the worker argument means the background thread never reads the
		/// field.
		/// </summary>
		private void OnEraseDrive(object sender, RoutedEventArgs e)
		{
			Application.Current.MainWindow.Cursor = Cursors.Wait;
			((UIElement)Application.Current.MainWindow.Content).IsEnabled = false;
			BackgroundWorker bg = new BackgroundWorker();
			bg.WorkerSupportsCancellation = false;
			bg.DoWork += new DoWorkEventHandler(OnDriveErase);
			bg.RunWorkerCompleted += new RunWorkerCompletedEventHandler(OnDriveEraseCompleted);
			bg.RunWorkerAsync(_Drive);
		}
	}
}
