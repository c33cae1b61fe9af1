/*
 * Keeps the naming settings in process-wide static fields, loads and saves them as a two-line
 * NameRule.ini in a given folder, and picks an import name for a photo by the chosen style.
 */
using System.IO;

namespace GaldeTia.NameRule
{
    /// <summary>
    /// 命名规则的配置: 1 自定义名称, 2 按时间, 3 原文件名
    /// </summary>
    public static class NameConfigHelper
    {
        const string FileName = "NameRule.ini";

        public static string _strCustom = "";
        public static int _nNameStyle = 1;
        public static int _nIndex = 1; //导入时追加的序号, 不保存

        //配置文件: 第一行命名方式, 第二行自定义名称
        public static void Load(string dir)
        {
            string path = Path.Combine(dir, FileName);
            if (!File.Exists(path))
            {
                return;
            }
            string[] lines = File.ReadAllLines(path);
            // A missing file leaves the current values. A file with fewer than two lines, or a
            // first line that is not a number, throws.
            _nNameStyle = int.Parse(lines[0]);
            _strCustom = lines[1];
        }

        public static void Save(string dir)
        {
            // Overwrites any existing file in the folder.
            File.WriteAllLines(Path.Combine(dir, FileName), new string[] { _nNameStyle.ToString(), _strCustom });
        }

        public static string GetName(string strCustom, Photo photo)
        {
            if (_nNameStyle == 2)
            {
                // For example, a last write at 2013-05-06 07:08:09 gives "20130506070809".
                return File.GetLastWriteTime(photo.Path).ToString("yyyyMMddHHmmss");
            }
            if (_nNameStyle == 3)
            {
                return Path.GetFileNameWithoutExtension(photo.Path);
            }
            // Style 1 and any unknown style return the argument rather than _strCustom.
            return strCustom;
        }
    }
}
