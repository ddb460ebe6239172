using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace CLI
{
    public static class FileHelpers
    {
        public static void CreateDir(string path)
        {
            Directory.CreateDirectory(path);
        }

        /// <summary>The file's non-empty lines, trimmed; none when it is missing.</summary>
        public static List<string> ReadLines(string path)
        {
            return File.Exists(path) ? File.ReadAllLines(path).Select(l => l.Trim()).Where(l => l != "").ToList() : new List<string>();
        }

        public static string FileRead(string path)
        {
            return File.Exists(path) ? File.ReadAllText(path) : "";
        }

        public static List<string> getFiles(string path)
        {
            return Directory.Exists(path) ? Directory.GetFiles(path).ToList() : new List<string>();
        }

        public static void Move(string from, string to)
        {
            if (File.Exists(to))
            {
                File.Delete(to);
            }
            File.Move(from, to);
        }

        /// <summary>Creates the file when it is missing; an existing file keeps its text.</summary>
        public static void CreateFileEmpty(string path)
        {
            if (!File.Exists(path))
            {
                File.WriteAllText(path, "");
            }
        }

        public static void openFolder(string path)
        {
            Process.Start(new ProcessStartInfo(Path.GetFullPath(path)) { UseShellExecute = true });
        }

        public static void OpenFileNotepad(string path, bool createIfMissing)
        {
            if (createIfMissing)
            {
                CreateDir(Path.GetDirectoryName(path));
                CreateFileEmpty(path);
            }
            Process.Start("notepad.exe", "\"" + Path.GetFullPath(path) + "\"");
        }
    }

    public static class PathHeplers
    {
        public static string FolderExe()
        {
            return AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/');
        }

        public static string getFileName(string path)
        {
            return Path.GetFileName(path);
        }
    }

    public static class StringHelpers
    {
        public static bool empty(string text)
        {
            return string.IsNullOrEmpty(text);
        }

        public static bool contains(string text, string value)
        {
            return text != null && text.Contains(value);
        }
    }

    public static class ListHelpers
    {
        private static readonly Random random = new Random();

        /// <summary>A random item of the list; default (null) when it is empty.</summary>
        public static T RandItemInList<T>(List<T> list)
        {
            if (list == null || list.Count == 0)
            {
                return default(T);
            }
            lock (random)
            {
                return list[random.Next(list.Count)];
            }
        }
    }

    public static class TimeHelpers
    {
        public static string getStrTimeNow()
        {
            return DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss-fff");
        }
    }
}
