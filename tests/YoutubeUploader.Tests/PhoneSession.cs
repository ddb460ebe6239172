using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows;
using GoogleServices;
using Microsoft.Phone.Controls;
using WindowsPhone;
using Xunit;

// The phone tests share one device, one dispatcher and the app's statics.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace YoutubeUploader.Tests
{
    /// <summary>
    /// One run of the phone app on the stand-in host, as a new app process: a fresh device with its
    /// own picture folders, Google's hosts pointed at a stand-in server, no stored account.
    /// </summary>
    public sealed class PhoneSession : IDisposable
    {
        public readonly string Root = Path.Combine(Path.GetTempPath(), "phone_" + Guid.NewGuid().ToString("N"));
        public readonly GoogleServicesServer Google = new GoogleServicesServer();
        public App App { get; private set; }

        public PhoneSession()
        {
            Device.Reset();
            Directory.CreateDirectory(Path.Combine(Root, "Saved Pictures", "Album"));
            Directory.CreateDirectory(Path.Combine(Root, "Pictures", "Camera Roll"));
            Device.SavedPicturesFolder = Path.Combine(Root, "Saved Pictures");
            Device.PicturesLibraryFolder = Path.Combine(Root, "Pictures");
            foreach (string host in GoogleServicesServer.HostNames)
            {
                Device.MapHost(host, Google.BaseUri);
            }
            // A new process starts with the app's statics at their first values.
            foreach (string field in new[] { "userTriggeredUploading", "comingFromSharePicker", "_uploadVideoPost" })
            {
                typeof(App).Assembly.GetType("YoutubeUploader.TrimmedVideoPreview").GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            }
            typeof(YouTubeUploader.InterfaceImplementation.YoutubeUploaderImpl).GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            OAuth2AccountHelper.ClearOAuth2AccessToken();
            OAuth2AccountHelper.AccessTokenReadyCallback = null;
        }

        /// <summary>An mp4 whose moov/mvhd box gives the duration; the file's date orders it.</summary>
        public string AddMp4(string name, int durationMs, int bytes = 4096, int ageDays = 0, string album = "Pictures/Camera Roll")
        {
            byte[] mvhd = new byte[100];
            BigEndian(mvhd, 12, 1000);
            BigEndian(mvhd, 16, durationMs);
            var file = new MemoryStream();
            Box(file, "ftyp", Encoding.ASCII.GetBytes("isom\0\0\0\0"));
            var moov = new MemoryStream();
            Box(moov, "mvhd", mvhd);
            Box(file, "moov", moov.ToArray());
            Box(file, "mdat", new byte[Math.Max(0, bytes - (int)file.Length - 8)]);
            return Write(album, name, file.ToArray(), ageDays);
        }

        /// <summary>A wmv whose ASF file properties give the play duration and preroll.</summary>
        public string AddWmv(string name, int durationMs, int prerollMs, string album = "Pictures/Camera Roll")
        {
            var file = new BinaryWriter(new MemoryStream());
            file.Write(new Guid("75B22630-668E-11CF-A6D9-00AA0062CE6C").ToByteArray());
            file.Write(30L + 104L);
            file.Write(1);
            file.Write((short)0);
            file.Write(new Guid("8CABDCA1-A947-11CF-8EE4-00C00C205365").ToByteArray());
            file.Write(104L);
            file.Write(new byte[16 + 8 + 8 + 8]);
            file.Write((durationMs + (long)prerollMs) * 10000);
            file.Write(0L);
            file.Write((long)prerollMs);
            file.Write(new byte[16]);
            return Write(album, name, ((MemoryStream)file.BaseStream).ToArray(), 0);
        }

        /// <summary>Starts the app the way the phone does and goes to the page.</summary>
        public void Start(string page = "/Pages/SelectRecentVideo.xaml")
        {
            App = new App();
            Device.Launch(App, new Uri(page, UriKind.Relative));
        }

        public PhoneApplicationPage Page
        {
            get { return (PhoneApplicationPage)App.RootFrame.Content; }
        }

        public T Find<T>(string name)
        {
            return (T)Page.FindName(name);
        }

        /// <summary>Runs the UI queue until the condition holds, also when only another thread changes it.</summary>
        public void Until(Func<bool> condition, int seconds = 20)
        {
            for (int i = 0; i < seconds * 20 && !Deployment.Current.Dispatcher.RunUntil(condition, TimeSpan.FromMilliseconds(50)); i++)
            {
            }
            Assert.True(condition());
        }

        public void Dispose()
        {
            Device.Reset();
            Google.Dispose();
            Directory.Delete(Root, true);
        }

        private string Write(string album, string name, byte[] data, int ageDays)
        {
            string path = Path.Combine(Root, album, name);
            File.WriteAllBytes(path, data);
            File.SetLastWriteTime(path, DateTime.Now.AddDays(-ageDays));
            return path;
        }

        private static void Box(Stream stream, string type, byte[] payload)
        {
            byte[] header = new byte[8];
            BigEndian(header, 0, payload.Length + 8);
            Encoding.ASCII.GetBytes(type).CopyTo(header, 4);
            stream.Write(header, 0, 8);
            stream.Write(payload, 0, payload.Length);
        }

        private static void BigEndian(byte[] buffer, int offset, int value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }
    }
}
