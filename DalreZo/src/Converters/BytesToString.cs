using System;

namespace DalreZo.Converters
{
    public static class BytesToString
    {
        private static readonly string[] Units = { "B", "KB", "MB", "GB", "TB" };

        /// <summary>
        /// Shows a size in the largest unit that keeps the number at least 1, counted in thousands
        /// as drive capacities are. Example: 2000398934016 with "#0.00" gives "2.00 TB".
        /// </summary>
        public static string TotalString(UInt64 bytes, string format)
        {
            double value = bytes;
            int unit = 0;
            while (value >= 1000 && unit < Units.Length - 1)
            {
                value /= 1000;
                unit++;
            }
            return string.Format("{0} {1}", value.ToString(format), Units[unit]);
        }
    }
}
