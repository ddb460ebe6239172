using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace CLI
{
    /// <summary>
    /// Settings kept in Data/hconfig.ini beside the program, one key=value a line.
    /// A missing file reads as defaults; writing creates it.
    /// </summary>
    public class IniFile
    {
        private static readonly object locker = new object();
        private readonly string path;

        public IniFile() : this(PathHeplers.FolderExe() + "/Data/hconfig.ini")
        {
        }

        public IniFile(string path)
        {
            this.path = path;
        }

        public string read(string key, string defaultValue = "")
        {
            lock (locker)
            {
                foreach (string line in FileHelpers.ReadLines(path))
                {
                    int dex = line.IndexOf('=');
                    if (dex > 0 && line.Substring(0, dex).Trim() == key)
                    {
                        return line.Substring(dex + 1).Trim();
                    }
                }
                return defaultValue;
            }
        }

        public bool read_bool(string key)
        {
            bool.TryParse(read(key, "false"), out bool value);
            return value;
        }

        public void write(string key, bool value)
        {
            write(key, value.ToString());
        }

        public void write(string key, string value)
        {
            lock (locker)
            {
                List<string> lines = File.Exists(path) ? File.ReadAllLines(path).ToList() : new List<string>();
                int dex = lines.FindIndex(l => l.Contains("=") && l.Split('=')[0].Trim() == key);
                if (dex >= 0)
                {
                    lines[dex] = key + "=" + value;
                }
                else
                {
                    lines.Add(key + "=" + value);
                }
                FileHelpers.CreateDir(Path.GetDirectoryName(path));
                File.WriteAllLines(path, lines);
            }
        }
    }
}
