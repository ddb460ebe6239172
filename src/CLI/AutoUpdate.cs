using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Reflection;

namespace CLI
{
    /// <summary>
    /// Software update: the update address (setting "updateServer") serves version.txt (the newest
    /// version) and update.zip (the program); a newer one is unpacked beside the program, which restarts.
    /// </summary>
    public static class AutoUpdate
    {
        public static bool Update()
        {
            string server = new IniFile().read("updateServer", "http://127.0.0.1:5081").TrimEnd('/');
            Assembly exe = Assembly.GetEntryAssembly();
            string text;
            using (var http = new HttpRequestNew())
            {
                text = http.get(server + "/version.txt").Trim();
            }
            if (!Version.TryParse(text, out Version newest) || newest <= exe.GetName().Version)
            {
                return false;
            }
            string zip = Path.Combine(Path.GetTempPath(), "update_" + TimeHelpers.getStrTimeNow() + ".zip");
            using (var client = new WebClient())
            {
                client.DownloadFile(server + "/update.zip", zip);
            }
            string folder = PathHeplers.FolderExe();
            using (ZipArchive archive = ZipFile.OpenRead(zip))
            {
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    string target = Path.Combine(folder, entry.FullName);
                    FileHelpers.CreateDir(Path.GetDirectoryName(target));
                    if (entry.Name == "")
                    {
                        continue;
                    }
                    // A running file can be renamed but not overwritten.
                    if (File.Exists(target))
                    {
                        FileHelpers.Move(target, target + ".old");
                    }
                    entry.ExtractToFile(target);
                }
            }
            Process.Start(exe.Location);
            Environment.Exit(0);
            return true;
        }
    }
}
