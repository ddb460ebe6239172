using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CLI;
using Xunit;

namespace YoutubeUploader.Tests
{
    /// <summary>The desktop tool's CLI library, called as MainWindow calls it.</summary>
    public class CliTests
    {
        private static string TempDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "cli_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        private static SqliteHelpers ProfileTable(int rows)
        {
            var sql = new SqliteHelpers();
            sql.Connect(Path.Combine(TempDir(), "data.db"));
            sql.CreateTable("Profile", "name TEXT DEFAULT '', folder TEXT DEFAULT '', status TEXT DEFAULT ''");
            sql.addColumn("Profile", "folder");
            sql.addColumn("Profile", "idchannel");
            sql.addColumn("Profile", "linkbio");
            var data = Enumerable.Range(1, rows).Select(i => new[] { "ALL", "mail" + i + "@x.com", "UC" + i }).ToList();
            Assert.Equal(rows, sql.InsertBatchData("Profile", new[] { "folder", "name", "idchannel" }, data));
            return sql;
        }

        [Fact]
        public void Imported_rows_are_read_page_by_page()
        {
            SqliteHelpers sql = ProfileTable(5);
            var page = sql.ReadDataPage("SELECT * FROM Profile;", 2, 2);
            Assert.Equal(new[] { "3", "4" }, page.Select(r => r["ID"].ToString()));
            Assert.Equal(new[] { "mail3@x.com", "UC3", "ALL", "", "" },
                new[] { "name", "idchannel", "folder", "linkbio", "status" }.Select(c => page[0][c].ToString()));
            Assert.Single(sql.ReadDataPage("SELECT * FROM Profile;", 3, 2));
            Assert.Single(sql.ReadData("SELECT DISTINCT status FROM Profile;"));
        }

        [Fact]
        public void Selected_rows_are_saved_as_csv_then_deleted_by_id()
        {
            SqliteHelpers sql = ProfileTable(3);
            sql.updateCellById("Profile", "Status", 3, "Die, \"removed\"");
            string csv = Path.Combine(TempDir(), "out.csv");
            Assert.True(sql.SaveDataToFile("Profile", new List<int> { 1, 3 }, csv));
            string[] lines = File.ReadAllLines(csv);
            Assert.Equal(3, lines.Length);
            Assert.Equal("\"ID\",\"name\",\"folder\",\"status\",\"idchannel\",\"linkbio\"", lines[0]);
            Assert.Equal("\"3\",\"mail3@x.com\",\"ALL\",\"Die, \"\"removed\"\"\",\"UC3\",\"\"", lines[2]);
            Assert.False(sql.SaveDataToFile("Profile", new List<int> { 1 }, Path.Combine(csv, "no.csv")));

            sql.DeleteBatchData("Profile", new List<int> { 1, 3 });
            Assert.Equal(new[] { "mail2@x.com" }, sql.ReadData("SELECT * FROM Profile;").Select(r => r["name"].ToString()));
        }

        [Fact]
        public void Licence_is_refused_by_its_server_and_unreachable_server_is_reported()
        {
            var ini = new IniFile();
            string url;
            using (var server = new LicenceServer.Server())
            {
                url = server.Url;
                ini.write("licenceServer", url);
                var info = new InfoHelpers("Youtube Uploader");
                Assert.Contains("key not found", info.Status);
                Assert.Equal("", info.Username);
                Assert.Equal("Key not found..", info.KichHoatTaiKhoan("ABCD-1234"));
            }
            var offline = new InfoHelpers("Youtube Uploader");
            Assert.Equal("", offline.Username);
            Assert.DoesNotContain("key not found", offline.Status);
            Assert.Contains(url, offline.Status);
        }

        [Fact]
        public void Ini_reads_defaults_when_missing_and_keeps_what_is_written()
        {
            string path = Path.Combine(TempDir(), "Data", "hconfig.ini");
            var ini = new IniFile(path);
            Assert.Equal("50", ini.read("soLuongHienThi", "50"));
            Assert.False(ini.read_bool("checkboxLayvideoAll"));

            ini.write("urlAPIGPM", "http://127.0.0.1:19995");
            ini.write("checkboxLayvideoAll", true);
            ini.write("urlAPIGPM", "http://127.0.0.1:9000");
            var again = new IniFile(path);
            Assert.Equal("http://127.0.0.1:9000", again.read("urlAPIGPM"));
            Assert.True(again.read_bool("checkboxLayvideoAll"));
            Assert.Equal(2, File.ReadAllLines(path).Length);
        }

        [Fact]
        public void File_helpers_treat_missing_paths_as_empty_and_keep_existing_files()
        {
            string dir = Path.Combine(TempDir(), "missing");
            Assert.Empty(FileHelpers.ReadLines(Path.Combine(dir, "Title.txt")));
            Assert.Equal("", FileHelpers.FileRead(Path.Combine(dir, "Comunity.txt")));
            Assert.Empty(FileHelpers.getFiles(Path.Combine(dir, "video")));
            Assert.Null(ListHelpers.RandItemInList(FileHelpers.getFiles(dir)));

            FileHelpers.CreateDir(dir);
            string title = Path.Combine(dir, "Title.txt");
            File.WriteAllText(title, "first\n\n  second \n");
            FileHelpers.CreateFileEmpty(title);
            Assert.Equal(new[] { "first", "second" }, FileHelpers.ReadLines(title));
        }
    }
}
