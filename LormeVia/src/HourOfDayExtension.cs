/*
 * Formats an hour, or an hour and minute, as a short time in the culture LocaleMgr.Instance holds,
 * for XAML or through the static FormattedValue. Both place the time on today's date and format it
 * with the "t" pattern, so only the time shows. Values outside 0–23 for the hour or 0–59 for the
 * minute make the DateTime constructor throw, and the catch returns just the hour number.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Markup;

namespace LormeVia
{
    [MarkupExtensionReturnType(typeof(string))]
    public class HourOfDayExtension : MarkupExtension
    {
        public int Hour { get; set; }
        public int Minute { get; set; }

        /// <summary>
        /// Without arguments the markup shows 9:00.
        /// </summary>
        public HourOfDayExtension()
        {
            Minute = 0;
            Hour = 9;
        }

        public HourOfDayExtension(int hour)
        {
            Minute = 0;
            Hour = hour;
        }

        public HourOfDayExtension(int hour, int minute)
        {
            Minute = minute;
            Hour = hour;
        }

        public static string FormattedValue(int value)
        {
            try
            {
                const string DateTimeFormatTime = "t";  
                DateTimeFormatInfo theInfo = new CultureInfo(LocaleMgr.Instance.CultureName, false).DateTimeFormat;
                DateTime now = DateTime.Now;
                // Minutes are fixed at zero here; for example, value 14 gives "14:00" under de-DE
                // and "2:00 PM" under en-US.
                DateTime dt = new DateTime(now.Year, now.Month, now.Day, value, 0, 0);
                return dt.ToString(DateTimeFormatTime, theInfo);
            }
            catch
            {
                // just return the value
                return value.ToString();
            }
         }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (DesignerProperties.GetIsInDesignMode(new DependencyObject()))
            {
                // The designer gets the plain hour and skips the normal formatting path.
                return Hour.ToString();
            }

            try
            {
                const string DateTimeFormatTime = "t";  

                DateTimeFormatInfo theInfo = new CultureInfo(LocaleMgr.Instance.CultureName, false).DateTimeFormat;
                DateTime now = DateTime.Now;
                // Minute reaches the result only on this path; the designer branch and the catch
                // both drop it.
                DateTime dt = new DateTime(now.Year, now.Month, now.Day, Hour, Minute, 0);
                return dt.ToString(DateTimeFormatTime, theInfo);
            }

            catch
            {
                // just return the value
                return Hour.ToString();
            }
        }
    }
}
