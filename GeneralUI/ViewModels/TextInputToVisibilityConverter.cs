/*
 * Turns two bound boolean values into a Visibility for a multi-binding; converting back throws
 * NotSupportedException.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace GeneralUI.ViewModels
{
    public class TextInputToVisibilityConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // The result is Hidden when the second value is true or the first is false. For
            // example, (true, false) gives Visible and (false, false) gives Hidden. If either
            // value is not a bool, the result is Visible.
            if (values[0] is bool && values[1] is bool)
            {
                var hasText = !(bool)values[0];
                if ((bool)values[1] || hasText)
                    return Visibility.Hidden;
            }

            return Visibility.Visible;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
