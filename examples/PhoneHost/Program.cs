using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using Microsoft.Phone.Controls;
using WindowsPhone;

namespace PhoneHost
{
    /// <summary>
    /// Does the phone's part for the phone app: the given folder becomes an album of the device's
    /// Pictures library, App starts on the manifest's start page, and what that page shows is
    /// printed.
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 1 || !Directory.Exists(args[0]))
            {
                Console.Error.WriteLine("usage: PhoneHost <folder of videos>");
                return 2;
            }

            // The libraries list their albums (subfolders); the given folder is the one album.
            string device = Path.Combine(Path.GetTempPath(), "PhoneHost-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(device, "Saved Pictures"));
            Directory.CreateDirectory(Path.Combine(device, "Pictures"));
            Directory.CreateSymbolicLink(Path.Combine(device, "Pictures", "Camera Roll"), Path.GetFullPath(args[0]));
            Device.SavedPicturesFolder = Path.Combine(device, "Saved Pictures");
            Device.PicturesLibraryFolder = Path.Combine(device, "Pictures");

            var app = new YoutubeUploader.App();
            using (Stream manifest = typeof(YoutubeUploader.App).Assembly.GetManifestResourceStream("Properties/WMAppManifest.xml"))
            {
                string startPage = XDocument.Load(manifest).Descendants("DefaultTask").First().Attribute("NavigationPage").Value;
                Device.Launch(app, new Uri("/" + startPage, UriKind.Relative));
            }

            var page = (PhoneApplicationPage)YoutubeUploader.App.RootFrame.Content;
            Console.WriteLine(page.GetType().Name);
            var noVideos = (TextBlock)page.FindName("NoVideos");
            if (noVideos.Visibility == Visibility.Visible)
            {
                Console.WriteLine(noVideos.Text);
            }
            for (int tile = 1; tile <= 13; tile++)
            {
                var image = (Image)page.FindName("Image" + tile);
                if (((Grid)page.FindName("Video" + tile)).Visibility == Visibility.Visible)
                {
                    Console.WriteLine("tile " + tile + ": " + Path.GetFileName((string)image.Tag));
                }
            }
            if (((StackPanel)page.FindName("AllVideos")).Visibility == Visibility.Visible)
            {
                Console.WriteLine("all videos");
            }
            Directory.Delete(device, true);
            return 0;
        }
    }
}
