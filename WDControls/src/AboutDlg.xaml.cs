/*
 * Shows an About window bound to an XML data provider and opens its links in the default browser;
 * help-style links also pass the current UI language.
 */
using System;
using System.Windows;
using System.Diagnostics;
using System.Globalization;
using System.Windows.Navigation;
using DalreZo;

namespace WDControls
{
	public partial class AboutDlg : Window
	{
		public AboutDlg(System.Windows.Data.XmlDataProvider provider)
		{
			// Set before InitializeComponent so the XAML bindings find the provider as soon as
			// they are created.
			DataContext = provider;
			InitializeComponent();
		}

		protected override void OnSourceInitialized(EventArgs e)
		{
			base.OnSourceInitialized(e);

			WindowHelper.RemoveSystemMenu(this);
		}

		private void OnRequestNavigate(object sender, RequestNavigateEventArgs e)
		{
			// The Windows three-letter language name (for example ENU for en-US) is joined with &,
			// so the link must already carry a query string.
			string query=string.Format("&swlang={0}",CultureInfo.CurrentCulture.ThreeLetterWindowsLanguageName);
			string url=e.Uri.AbsoluteUri+query;
			
			ProcessStartInfo info=new ProcessStartInfo(url);
			Process.Start(info);
			e.Handled = true;
		}

		private void OnEulaNavigate(object sender, RequestNavigateEventArgs e)
		{
			ProcessStartInfo info = new ProcessStartInfo(e.Uri.AbsoluteUri);
			Process.Start(info);
			e.Handled = true;
		}
	}
}
