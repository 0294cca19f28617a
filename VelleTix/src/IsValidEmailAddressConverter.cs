using System;
using System.Windows.Data;

namespace VelleTix
{
    /// <summary>
    /// Checks only a basic shape: one '@', a non-blank local part, and a domain of at least two
    /// non-blank dot-separated labels.
    /// </summary>
    class IsValidEmailAddressConverter : IValueConverter
    {
        #region IValueConverter Members
        /// <summary>
        /// Convert back is not supported by this converter.
        /// </summary>
        /// <param name="value">The value to convert back.</param>
        /// <param name="targetType">Target type to convert back.</param>
        /// <param name="parameter">Parameter for the convert back method to execute.</param>
        /// <param name="culture">Target culture to convert back.</param>
        /// <returns>Never returns.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// To determine if text given by the user conforms to the general email pattern.
        /// </summary>
        /// <param name="value">Email text given by the user.</param>
        /// <param name="targetType">Target type to convert to, not used.</param>
        /// <param name="parameter">Parameter for the converter, not used.</param>
        /// <param name="culture">Target culture to convert to, not used.</param>
        /// <returns>True if the email is in valid pattern.</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string email = value as string;
            if (false == string.IsNullOrWhiteSpace(email))
            {
                string[] pair = email.Split('@');
                // Splitting on '@' rejects zero or several '@' signs, since either gives a length
                // other than 2.
                if (2 == pair.Length && false == string.IsNullOrWhiteSpace(pair[0]))
                {

                    pair = pair[1].Split('.');
                    // "user@host" fails here because a domain without a dot gives one label;
                    // "user@a..b" fails on the blank middle label.
                    if (pair.Length >= 2)
                    {
                        bool valid = true;
                        foreach (string p in pair)
                        {
                            valid &= false == string.IsNullOrWhiteSpace(p);
                        }
                        return valid;
                    }
                }
            }
            return false;
        }

        #endregion
    }
}
