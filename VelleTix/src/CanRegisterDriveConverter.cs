using System;
using System.Windows.Data;

namespace VelleTix
{
    /// <summary>
    /// Multi-value converter that enables submission only when every string is non-blank and every
    /// bool is true; values of any other type are ignored.
    /// </summary>
    class CanRegisterDriveConverter : IMultiValueConverter
    {
        /// <summary>
        /// Convert back is not supported by this converter.
        /// </summary>
        public object[] ConvertBack(object value,
            Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// Checks that all values are valid, so the information can be submitted.
        /// </summary>
        /// <returns>True if every string is filled in and every bool is true.</returns>
        public object Convert(object[] values,
            Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool enable = true;
            foreach (object v in values)
            {
                if (v is string)
                {
                    var text = v as string;
                    // An empty values array leaves enable true, so the form counts as complete
                    // when nothing is bound.
                    enable &= !string.IsNullOrWhiteSpace(text);
                }
                else if (v is bool)
                {
                    enable &= System.Convert.ToBoolean(v);
                }
            }
            return enable;
        }
    }
}
