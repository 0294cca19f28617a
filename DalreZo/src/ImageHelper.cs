/*
 * Loads a bitmap from disk when the file exists and returns null otherwise. The one-argument
 * overload looks in an Images folder under the application's base directory.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;

namespace DalreZo
{
    public class ImageHelper
    {
        public static BitmapImage GetImage(string path, string fileName)
        {
            BitmapImage bi = null;
            string imagePath = Path.Combine(path, fileName);
            if (File.Exists(imagePath))
            {
                // The Uri is built as absolute, so the combined path has to be rooted.
                Uri uri = new Uri(imagePath, UriKind.Absolute);
                bi = new BitmapImage(uri);
            }
            return bi;
        }

        public static BitmapImage GetImage(string fileName)
        {
            return GetImage(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Images"), fileName);
        }
    }
}
