using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Infrastructure.Shared.Helpers
{
    /// <summary>
    /// 在内存中组织 INI 内容并保存：ini[节][键] = 值
    /// </summary>
    public class IniHelper
    {
        private readonly Dictionary<string, Dictionary<string, string>> _sections = [];

        /// <summary>
        /// 取得节（不存在时新建）
        /// </summary>
        public Dictionary<string, string> this[string section]
        {
            get
            {
                if (!_sections.TryGetValue(section, out var keys))
                {
                    keys = [];
                    _sections[section] = keys;
                }
                return keys;
            }
        }

        /// <summary>
        /// 保存为 INI 文件
        /// </summary>
        public void Save(string path, FileMode mode)
        {
            var sb = new StringBuilder();
            foreach (var section in _sections)
            {
                sb.AppendLine($"[{section.Key}]");
                foreach (var item in section.Value)
                {
                    sb.AppendLine($"{item.Key}={item.Value}");
                }
            }
            using var stream = new FileStream(path, mode, FileAccess.Write);
            using var writer = new StreamWriter(stream, Encoding.UTF8);
            writer.Write(sb.ToString());
        }
    }

    /// <summary>
    /// 修改已有 INI 文件中的键值
    /// </summary>
    public static class IniHelperX
    {
        private static string _path;

        /// <summary>
        /// 指定要修改的 INI 文件
        /// </summary>
        public static void Init(string path)
        {
            _path = path;
        }

        /// <summary>
        /// 写入键值：键已存在时替换，节中没有该键时加在节末，节不存在时在文件末尾新建
        /// </summary>
        public static void WriteString(string section, string key, string value)
        {
            var lines = File.Exists(_path) ? File.ReadAllLines(_path).ToList() : [];
            var sectionIndex = lines.FindIndex(l => l.Trim().Equals($"[{section}]", StringComparison.OrdinalIgnoreCase));
            if (sectionIndex < 0)
            {
                lines.Add($"[{section}]");
                lines.Add($"{key}={value}");
                File.WriteAllLines(_path, lines);
                return;
            }
            var end = sectionIndex + 1;
            while (end < lines.Count && !lines[end].TrimStart().StartsWith("["))
            {
                var name = lines[end].Split('=')[0].Trim();
                if (lines[end].Contains('=') && name.Equals(key, StringComparison.OrdinalIgnoreCase))
                {
                    lines[end] = $"{key}={value}";
                    File.WriteAllLines(_path, lines);
                    return;
                }
                end++;
            }
            lines.Insert(end, $"{key}={value}");
            File.WriteAllLines(_path, lines);
        }
    }
}
