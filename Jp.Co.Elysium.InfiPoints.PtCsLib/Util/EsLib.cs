using System;
using System.Collections.Generic;
using System.IO;

namespace Jp.Co.Elysium.InfiPoints.PtCsLib.Util
{
    /// <summary>
    /// 文言とiniファイルの読み書き
    /// </summary>
    public static class EsLib
    {
        /// <summary>
        /// 文言の取得: the string table of a category is the file "category.txt" beside the
        /// executable, in the same [section] key=text form as an ini file. A missing text comes
        /// back as its key.
        /// </summary>
        public static string LoadString(string category, string section, string key)
        {
            string text = key;
            ReadConfig(section, key, ref text, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, category + ".txt"));
            return text;
        }

        /// <summary>
        /// iniファイルから値を読み込む: an absent file, section or key leaves value as it is.
        /// Section and key names are compared without regard to case, as in Windows.
        /// </summary>
        public static void ReadConfig(string section, string key, ref string value, string iniPath)
        {
            if (!File.Exists(iniPath))
            {
                return;
            }
            bool inSection = false;
            foreach (string line in File.ReadAllLines(iniPath))
            {
                string text = line.Trim();
                if (text.StartsWith("[") && text.EndsWith("]"))
                {
                    inSection = string.Equals(text.Substring(1, text.Length - 2).Trim(), section, StringComparison.OrdinalIgnoreCase);
                }
                else if (inSection && IsKeyLine(text, key))
                {
                    value = text.Substring(text.IndexOf('=') + 1).Trim();
                    return;
                }
            }
        }

        /// <summary>
        /// iniファイルに値を書き込む: replaces the key in its section, or adds the key, and the
        /// section, where they are missing.
        /// </summary>
        public static void WriteConfig(string section, string key, string value, string iniPath)
        {
            var lines = new List<string>(File.Exists(iniPath) ? File.ReadAllLines(iniPath) : new string[0]);
            bool inSection = false;
            int insertAt = -1;
            for (int i = 0; i < lines.Count; i++)
            {
                string text = lines[i].Trim();
                if (text.StartsWith("[") && text.EndsWith("]"))
                {
                    inSection = string.Equals(text.Substring(1, text.Length - 2).Trim(), section, StringComparison.OrdinalIgnoreCase);
                }
                else if (inSection && IsKeyLine(text, key))
                {
                    lines[i] = key + "=" + value;
                    File.WriteAllLines(iniPath, lines);
                    return;
                }
                if (inSection)
                {
                    insertAt = i + 1;
                }
            }
            if (insertAt < 0)
            {
                lines.Add("[" + section + "]");
                insertAt = lines.Count;
            }
            lines.Insert(insertAt, key + "=" + value);
            File.WriteAllLines(iniPath, lines);
        }

        private static bool IsKeyLine(string text, string key)
        {
            int separator = text.IndexOf('=');
            return separator > 0 && string.Equals(text.Substring(0, separator).Trim(), key, StringComparison.OrdinalIgnoreCase);
        }
    }
}
