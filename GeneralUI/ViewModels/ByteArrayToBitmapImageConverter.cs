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
        /// The stream is set between BeginInit and EndInit; OnLoad decodes the whole image during
        /// EndInit, so the image does not depend on the stream afterwards.
        /// </summary>
        public static BitmapImage ConvertByteArrayToBitMapImage(byte[] imageByteArray)
        {
            var image = new BitmapImage();
            image.BeginInit();
            image.StreamSource = new MemoryStream(imageByteArray);
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.EndInit();
            return image;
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
