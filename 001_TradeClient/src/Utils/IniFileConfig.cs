using System;
using System.Collections.Generic;
using System.IO;

namespace TradeClient.Utils
{
    /// <summary>
    /// One of the program's ini files: "[section]" lines, each followed by "key=value" lines; section and key names
    /// match without regard to case. A bare file name is kept in the folder IPRConfig.IPRSAVEDATADIR beside the
    /// program. A missing file, section or key reads as "".
    /// </summary>
    public class IniFileConfig
    {
        private readonly string path;

        public IniFileConfig(string fileName)
        {
            path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, IPRConfig.IPRSAVEDATADIR, fileName);
        }

        public string IniReadValue(string section, string key)
        {
            List<string> lines = ReadLines();
            int sectionEnd;
            int index = FindKey(lines, section, key, out sectionEnd);
            return index < 0 ? "" : lines[index].Substring(lines[index].IndexOf('=') + 1).Trim();
        }

        /// <summary>
        /// Replaces the key's line, or adds it at the end of its section, or adds the section at the end of the file.
        /// </summary>
        public void IniWriteValue(string section, string key, string value)
        {
            List<string> lines = ReadLines();
            int sectionEnd;
            int index = FindKey(lines, section, key, out sectionEnd);
            string line = key + "=" + value;
            if (index >= 0)
            {
                lines[index] = line;
            }
            else if (sectionEnd >= 0)
            {
                lines.Insert(sectionEnd, line);
            }
            else
            {
                lines.Add("[" + section + "]");
                lines.Add(line);
            }
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllLines(path, lines.ToArray());
        }

        private List<string> ReadLines()
        {
            return File.Exists(path) ? new List<string>(File.ReadAllLines(path)) : new List<string>();
        }

        /// <summary>
        /// The index of the key's line in the section, or -1; sectionEnd is the index after the section's last
        /// key line, or -1 when the file has no such section.
        /// </summary>
        private static int FindKey(List<string> lines, string section, string key, out int sectionEnd)
        {
            sectionEnd = -1;
            bool inSection = false;
            for (int i = 0; i < lines.Count; i++)
            {
                string line = lines[i].Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    inSection = string.Equals(line.Substring(1, line.Length - 2).Trim(), section, StringComparison.OrdinalIgnoreCase);
                    if (inSection)
                    {
                        sectionEnd = i + 1;
                    }
                    continue;
                }
                if (!inSection)
                {
                    continue;
                }
                int equals = line.IndexOf('=');
                if (equals > 0)
                {
                    sectionEnd = i + 1;
                    if (string.Equals(line.Substring(0, equals).Trim(), key, StringComparison.OrdinalIgnoreCase))
                    {
                        return i;
                    }
                }
            }
            return -1;
        }
    }
}
