using System;
using System.Globalization;
using GeneralUI.Properties.strings;

namespace GeneralUI.Utils
{
    public static class MyResourceLoader
    {
        /// <summary>
        /// The date in the short date pattern of the strings' culture (the current culture when
        /// none is set), which names no day of the week.
        /// </summary>
        public static string GetDateTimeStringNoWeekOfDay(DateTime dateTime)
        {
            return dateTime.ToString("d", GlobalStrings.Culture ?? CultureInfo.CurrentCulture);
        }
    }
}
