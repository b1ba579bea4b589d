using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace CropTest
{
    /// <summary>
    /// Turns a Stream of the view model into a BitmapImage for an Image's Source.
    /// </summary>
    public class StreamToImageConverter : IValueConverter
    {
        /// <summary>
        /// Reads the whole stream from its start; a null stream gives no image.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Stream stream = value as Stream;
            if (stream == null)
            {
                return null;
            }

            stream.Position = 0;
            BitmapImage image = new BitmapImage();
            image.SetSource(stream);
            return image;
        }

        /// <summary>
        /// Not supported: the images are only shown.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
