/*
 * Shows help pages in one shared window held in the static HelpWnd. OnDisplayHelpWindow creates
 * that window on first use or after it closes, reapplying the bounds saved by OnHelpWindowClosed.
 * It then activates the window and sets Source, which raises PropertyChanged.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DalreZo;
using WDControls.Properties;

namespace WDControls
{
	/// <summary>
	/// Interaction logic for HelpWindow.xaml
	/// </summary>
	public partial class HelpWindow : Window, INotifyPropertyChanged
	{
		public delegate void DelegateDisplayHelp(string source);
		public event PropertyChangedEventHandler PropertyChanged;
		protected void OnPropertyChanged(string name)
		{
			// Copying the handler first keeps a concurrent unsubscribe from nulling it between the
			// check and the call.
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(name));
			}
		}

		Uri _source;
		public Uri Source
		{
			get { return _source; }
			set
			{
				// Uri equality compares values, so redisplaying the same address raises no
				// notification.
				if (value != _source)
				{
					_source = value;
					OnPropertyChanged("Source");
				}
			}
		}

		static HelpWindow HelpWnd { get; set; }

		/// <summary>
		/// PositiveInfinity marks that no help window has closed yet, so no saved bounds exist.
		/// </summary>
		private static double HelpWndLeft = double.PositiveInfinity;
		private static double HelpWndTop = double.PositiveInfinity;
		private static double HelpWndWidth = 550;
		private static double HelpWndHeight = 500;

		private static void OnHelpWindowClosed(object sender, EventArgs e)
		{
			HelpWndLeft = HelpWnd.Left;
			HelpWndTop = HelpWnd.Top;
			HelpWndWidth = HelpWnd.Width;
			HelpWndHeight = HelpWnd.Height;
			HelpWnd = null;
		}

		public static void OnDisplayHelpWindow(string source)
		{
			if (HelpWnd == null)
			{
				HelpWnd = new HelpWindow();
				HelpWnd.FontFamily = Application.Current.MainWindow.FontFamily;
				// On the first open the window keeps its default placement and size.
				if (!Double.IsInfinity(HelpWndLeft))
				{
					HelpWnd.WindowStartupLocation = WindowStartupLocation.Manual;
					HelpWnd.Left = HelpWndLeft;
					HelpWnd.Top = HelpWndTop;
					HelpWnd.Width = HelpWndWidth;
					HelpWnd.Height = HelpWndHeight;
				}
				HelpWnd.Show();
				HelpWnd.Closed += OnHelpWindowClosed;
			}

			HelpWnd.Activate();
			HelpWnd.Source = new Uri(source, UriKind.RelativeOrAbsolute);
			HelpWnd.PART_WebBrowser.NavigationService.RemoveBackEntry();
		}

		public HelpWindow()
		{
			InitializeComponent();
		}

		protected override void OnSourceInitialized(EventArgs e)
		{
			base.OnSourceInitialized(e);
			WindowHelper.HideMinimizeAndMaximizeButtons(this);
		}
	}
}
