using System;
using System.Windows;
using System.IO;
using System.Windows.Media.Imaging;
using System.Windows.Data;

namespace GeneralUI.ViewModels
{
    public class ByteArrayToBitmapImageConverter : IValueConverter
    {
        /// <summary>
        /// No BeginInit/EndInit or CacheOption is set here, so decoding is left to BitmapImage's
        /// defaults and the stream stays referenced by the image.
        /// </summary>
        public static BitmapImage ConvertByteArrayToBitMapImage(byte[] imageByteArray)
        {
            return new BitmapImage
            {
                StreamSource = new MemoryStream(imageByteArray)
            };
        }
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Anything other than a byte array, including null, yields no image rather than an
            // error.
            if (value is not byte[] byteArray)
                return null;
            return ConvertByteArrayToBitMapImage(byteArray);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Conversion back to bytes is not supported; null is returned instead of throwing.
            return null;
        }
    }
}
