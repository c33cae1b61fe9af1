/*
 * Decides whether a path is an image by its extension alone, compared case-insensitively against a
 * fixed list. The file's contents are never read.
 */
using System;
using System.IO;

namespace GaldeTia
{
    /// <summary>
    /// 添加文件夹时筛选图片文件
    /// </summary>
    public static class ListFilesFilter
    {
        static readonly string[] _imageExtensions = { ".jpg", ".jpeg", ".png", ".bmp", ".gif", ".tif", ".tiff" };

        public static bool IsImage(string path)
        {
            return Array.IndexOf(_imageExtensions, Path.GetExtension(path).ToLowerInvariant()) >= 0;
        }
    }
}
