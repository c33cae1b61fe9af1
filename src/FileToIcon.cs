/*
 * Turns a file path bound in XAML into a thumbnail decoded 64 pixels wide. Each thumbnail is
 * cached by path in one static dictionary shared by every converter instance.
 * ClearInstanceCacheStatic drops one entry, so the next conversion of that path reads the file
 * from disk again.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace GaldeTia
{
    /// <summary>
    /// 文件路径 -> 缩略图
    /// </summary>
    public class FileToIcon : IValueConverter
    {
        static Dictionary<string, ImageSource> _cache = new Dictionary<string, ImageSource>();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string path = value as string;
            if (path == null)
            {
                return null;
            }
            ImageSource image;
            // A cache hit returns the same frozen image without touching the file.
            if (!_cache.TryGetValue(path, out image))
            {
                try
                {
                    BitmapImage bitmap = new BitmapImage();
                    bitmap.BeginInit();
                    bitmap.DecodePixelWidth = 64;
                    // OnLoad reads the whole file during EndInit, so the file is released once the
                    // thumbnail exists.
                    bitmap.CacheOption = BitmapCacheOption.OnLoad; //不锁定文件, 以便旋转和编辑
                    // Without this, WPF could reuse its own decoded bitmap for the same Uri, and a
                    // file edited after its cache entry was cleared would still show the old
                    // picture.
                    bitmap.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                    // A relative path makes the Uri constructor throw, and the catch below returns
                    // null.
                    bitmap.UriSource = new Uri(path);
                    bitmap.EndInit();
                    // A frozen image cannot be changed and can be used from any thread.
                    bitmap.Freeze();
                    image = bitmap;
                }
                catch (Exception)
                {
                    // Failures are not stored, so the file is tried again on each later
                    // conversion.
                    return null; //无法解码的文件没有缩略图
                }
                _cache[path] = image;
            }
            return image;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public static void ClearInstanceCacheStatic(string path)
        {
            _cache.Remove(path);
        }
    }
}
