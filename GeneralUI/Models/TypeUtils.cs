using System;
using System.Globalization;

namespace GeneralUI.Models
{
    public static class TypeUtils
    {
        /// <summary>
        /// Reads a date-time text such as "2024-05-01T10:00:00Z"; a text with a zone is converted
        /// to local time. Text that can't be read gives DateTime.MinValue.
        /// </summary>
        public static DateTime toDateTime(string value)
        {
            DateTime result;
            if (DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out result))
            {
                return result;
            }
            return DateTime.MinValue;
        }
    }
}
