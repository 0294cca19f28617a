/*
 * Returns the localized name of a DayOfWeek for XAML, or through the static FormattedValue for
 * code, using the culture name LocaleMgr.Instance currently holds. Both paths build a CultureInfo
 * with user overrides off and fall back to the enum name when anything throws. In the designer the
 * markup returns the enum name without touching LocaleMgr.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Markup;

namespace LormeVia
{
    [MarkupExtensionReturnType(typeof(string))]
    public class DayOfWeekExtension : MarkupExtension
    {
        public DayOfWeek DOW { get; set; }

        public DayOfWeekExtension()
        {
            DOW = DayOfWeek.Monday;
        }

        public DayOfWeekExtension(DayOfWeek dow)
        {
            DOW = dow;
        }

        public static string FormattedValue(DayOfWeek value)
        {
            try
            {
                // An unrecognized culture name throws into the catch; with "de-DE" and Tuesday
                // this returns "Dienstag".
                DateTimeFormatInfo theInfo = new CultureInfo(LocaleMgr.Instance.CultureName, false).DateTimeFormat;
                return theInfo.GetDayName(value);
            }
            catch
            {
                // just return the value
                return value.ToString();
            }
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // The designer gets the enum name and does not format through LocaleMgr.
            if (DesignerProperties.GetIsInDesignMode(new DependencyObject()))
            {
                return DOW.ToString();
            }

            try
            {
                DateTimeFormatInfo theInfo = new CultureInfo(LocaleMgr.Instance.CultureName, false).DateTimeFormat;
                return theInfo.GetDayName(DOW);
            }

            catch
            {
                // just return the value
                return DOW.ToString();
            }
        }
    }
}
