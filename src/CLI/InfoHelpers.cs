using System;
using System.Text.RegularExpressions;

namespace CLI
{
    /// <summary>
    /// Licence check of this machine at the licence server (setting "licenceServer" in Data/hconfig.ini).
    /// </summary>
    public class InfoHelpers
    {
        public string Status { get; private set; }
        public string Username { get; private set; }
        private readonly string appName;
        private readonly string server;

        public InfoHelpers(string appName)
        {
            this.appName = appName;
            server = new IniFile().read("licenceServer", "http://127.0.0.1:5080").TrimEnd('/');
            string result = Send("/api/check", "");
            Status = status(result);
            Username = read(result, "username");
        }

        public string KichHoatTaiKhoan(string key)
        {
            return status(Send("/api/active", "&key=" + Uri.EscapeDataString(key ?? "")));
        }

        private string Send(string path, string query)
        {
            string device = Environment.MachineName + "_" + Environment.UserName;
            using (var http = new HttpRequestNew())
            {
                return http.get(server + path + "?app=" + Uri.EscapeDataString(appName) + "&device=" + Uri.EscapeDataString(device) + query);
            }
        }

        private string status(string result)
        {
            if (result == "")
            {
                return "Không kết nối được máy chủ bản quyền " + server;
            }
            string value = read(result, "status");
            return value == "" ? result : value;
        }

        private static string read(string json, string name)
        {
            return Regex.Unescape(Regex.Match(json, "\"" + name + "\":\\s*\"(.*?)\"").Groups[1].Value);
        }
    }
}
