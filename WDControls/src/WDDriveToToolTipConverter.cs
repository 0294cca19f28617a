/*
 * Builds a WPF tooltip panel that describes a drive. The panel holds a bold heading, a grey rule,
 * then localized lines for the device name, serial number, PID, capacity, firmware and Windows
 * product name. If the drive is unlocked, a second rule and one line per drive letter with its
 * volume label follow. Convert returns null in design mode or for a null value, and any exception
 * while filling the panel is caught, so the lines added before it stay.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;
using WDDM;
using LormeVia;
using DalreZo.Converters;

namespace WDControls
{
    [ValueConversion(typeof(WdDrive), typeof(StackPanel))]
    public class WDDriveToToolTipConverter : System.Windows.Data.IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {	
            // The default value of this property is true only inside a designer, so design
            // surfaces get no tooltip and never touch the drive or the registry.
            if ((bool)System.ComponentModel.DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue)
			{
				return null;
			}

			if( value != null )
			{
				// A value that is not a WdDrive becomes null here; the first drive access then
				// throws, the outer catch swallows it, and only the heading and first rule are
				// shown.
				WdDrive drive = value as WdDrive;
			
				StackPanel panel = new StackPanel();
			
				try 
				{
                    SolidColorBrush greyBrush = new SolidColorBrush( Color.FromArgb( 255, 134, 134, 134) );

					TextBlock infoTextBlock = new TextBlock();
					infoTextBlock.FontWeight = FontWeights.Bold;
					infoTextBlock.Text = LocaleMgr.Instance.LookupString("ABOUT_DRIVE_inf");
					panel.Children.Add( infoTextBlock );

					Rectangle greyLine0 = new Rectangle();
					greyLine0.Fill = greyBrush;
					greyLine0.Height = 2;
					greyLine0.Margin = new Thickness(0,2,0,2);
					panel.Children.Add( greyLine0 );

					TextBlock title = new TextBlock();
					// Each looked-up label is a format string whose {0} receives the drive value.
					title.Text = string.Format(LocaleMgr.Instance.LookupString("PRODUCT_NAME_lbl"), drive.DeviceName);
					panel.Children.Add( title );

					TextBlock serial = new TextBlock();
					serial.Text = string.Format(LocaleMgr.Instance.LookupString("SERIAL_NUMBER_lbl"), drive.SerialNumber);
					panel.Children.Add( serial );

					TextBlock pid = new TextBlock();
					pid.Text = string.Format(LocaleMgr.Instance.LookupString("PID_lbl"), drive.PID);
					panel.Children.Add( pid );

					TextBlock capacity = new TextBlock();
					// BytesToString renders the byte count with at most two decimal places via the
					// "#0.00" pattern.
					capacity.Text =	string.Format(LocaleMgr.Instance.LookupString("DRIVE_CAPACITY_lbl"), BytesToString.TotalString( drive.Capacity, "#0.00" ) );
					panel.Children.Add( capacity );

					TextBlock firmware = new TextBlock();
					firmware.Text = string.Format(LocaleMgr.Instance.LookupString("FIRMWARE_lbl"), drive.FirmwareVersion);
					panel.Children.Add( firmware );

					// Starts as the runtime version string so that it remains if the registry key
					// is missing or unreadable; the inner catch keeps that failure from cutting
					// off the lines below.
					string productName = Environment.OSVersion.VersionString;
					try
					{
						using( Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\"))
						{
							productName = key.GetValue("ProductName", Environment.OSVersion.VersionString).ToString();
						}
					}
					catch
					{}

					TextBlock osName = new TextBlock();
					osName.Text = string.Format(LocaleMgr.Instance.LookupString("OS_lbl"), productName);
					panel.Children.Add( osName );

					// A locked drive shows no second rule and no volume lines.
					if( !drive.IsDriveLocked )
					{
						Rectangle greyLine1 = new Rectangle();
						greyLine1.Fill = greyBrush;
						greyLine1.Height = 2;
						greyLine1.Margin = new Thickness(0,2,0,2);
						panel.Children.Add( greyLine1 );

                        foreach (char c in drive.DriveLetters)
                        {
                            // Builds a root path such as "E:\" from the letter; reading
                            // VolumeLabel can throw for a drive that is not ready, which ends the
                            // list at that letter.
                            DriveInfo di = new DriveInfo(string.Format("{0}{1}{2}", c, System.IO.Path.VolumeSeparatorChar, System.IO.Path.DirectorySeparatorChar));
                            TextBlock volumeInfoTextBlock = new TextBlock();
                            volumeInfoTextBlock.Text = string.Format("{0} ({1}{2})", di.VolumeLabel, c, System.IO.Path.VolumeSeparatorChar);
                            panel.Children.Add(volumeInfoTextBlock);
						}
					}
				}
				catch
				{}
				// The panel is returned even when an exception stopped it part way.
				return panel;
			}
			return null;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}

		#endregion
	}
}
