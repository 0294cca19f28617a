using System;
using System.Text;

namespace VelleTix
{
    /// <summary>
    /// Contains registration information so it can be serialized when registered or unregistered.
    /// </summary>
    public class RegistrationInfo
    {
        /// <summary>
        /// Gets/Sets the first name.
        /// </summary>
        public string FirstName { get; set; }

        /// <summary>
        /// Gets/Sets the last name.
        /// </summary>
        public string LastName { get; set; }

        /// <summary>
        /// Gets/Sets the email address.
        /// </summary>
        public string EmailAddress { get; set; }

        /// <summary>
        /// Gets/Sets the preferred language.
        /// </summary>
        public string PreferredLanguage { get; set; }

        /// <summary>
        /// Gets/Sets the serial number.
        /// </summary>
        public string SerialNumber { get; set; }

        /// <summary>
        /// Gets/Sets the operating system.
        /// </summary>
        public string OperatingSystem { get; set; }

        /// <summary>
        /// Gets/Sets the two letter country code.
        /// </summary>
        public string CountryCode { get; set; }

        /// <summary>
        /// Gets/Sets if the user opts in to email notifications.
        /// </summary>
        public bool IsOptIn { get; set; }

        /// <summary>
        /// Override to report the values.
        /// </summary>
        /// <returns>Comma delimited string.</returns>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(this.FirstName);
            sb.Append(",");
            sb.Append(this.LastName);
            sb.Append(",");
            sb.Append(this.EmailAddress);
            return sb.ToString();
        }
    }
}
