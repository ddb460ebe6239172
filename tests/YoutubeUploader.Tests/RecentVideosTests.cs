/*
 * Drives the start page through a PhoneSession. Videos are written into the device's picture
 * folders with set ages before the app starts. The tests then read the page's named elements and
 * tap them, checking which files become tiles and where navigation leads.
 */
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using WindowsPhone;
using Xunit;

namespace YoutubeUploader.Tests
{
    public class RecentVideosTests
    {
        [Fact]
        public void Start_page_tiles_the_newest_videos_with_a_duration_and_tapping_one_opens_its_preview()
        {
            using (var phone = new PhoneSession())
            {
                // These are fourteen readable clips, with clip0 the newest. With thirteen tiles,
                // the oldest clip13, the 20-day-old saved.mp4 and the headerless broken.mp4 are
                // all left out.
                for (int i = 0; i < 14; i++)
                {
                    phone.AddMp4("clip" + i + ".mp4", 5000, ageDays: i);
                }
                phone.AddMp4("saved.mp4", 5000, ageDays: 20, album: "Saved Pictures/Album");
                File.WriteAllBytes(Path.Combine(phone.Root, "Pictures", "Camera Roll", "broken.mp4"), new byte[64]);
                phone.Start();

                var tiles = Enumerable.Range(1, 13).Select(i => phone.Find<Image>("Image" + i)).ToArray();
                // Each tile's Tag holds its file path; Image1 to Image13 run from newest to
                // oldest.
                Assert.Equal(Enumerable.Range(0, 13).Select(i => "clip" + i + ".mp4"), tiles.Select(t => Path.GetFileName((string)t.Tag)));
                Assert.Equal(Visibility.Visible, phone.Find<StackPanel>("AllVideos").Visibility);
                Assert.Equal(Visibility.Collapsed, phone.Find<TextBlock>("NoVideos").Visibility);

                Device.Tap(tiles[2]);
                phone.Until(() => phone.Page is TrimmedVideoPreview);
                Assert.Equal(Path.Combine(phone.Root, "Pictures", "Camera Roll", "clip2.mp4"), phone.Page.NavigationContext.QueryString["filePath"]);

                // A new video rebuilds the tiles on the way back; a tap still opens one preview.
                string newest = phone.AddMp4("newest.mp4", 5000);
                Device.PressBack();
                phone.Until(() => phone.Page is SelectRecentVideo);
                Device.Tap(phone.Find<Image>("Image1"));
                phone.Until(() => phone.Page is TrimmedVideoPreview);
                // Draining the UI queue lets a second navigation from the same tap show up in the
                // back stack. The back stack is expected to hold only the start page.
                Deployment.Current.Dispatcher.RunUntilIdle();
                Assert.Equal(newest, phone.Page.NavigationContext.QueryString["filePath"]);
                Assert.Single(App.RootFrame.BackStack);
            }
        }

        [Fact]
        public void Start_page_says_no_videos_found_when_none_has_a_duration_or_the_last_one_is_deleted()
        {
            using (var phone = new PhoneSession())
            {
                // A zero-byte mp4 has no duration, so with it alone the page shows the no-videos
                // text.
                File.WriteAllBytes(Path.Combine(phone.Root, "Pictures", "Camera Roll", "empty.mp4"), new byte[0]);
                phone.Start();

                Assert.Equal(Visibility.Visible, phone.Find<TextBlock>("NoVideos").Visibility);
                Assert.Equal(Visibility.Collapsed, phone.Find<Grid>("RecentVideos").Visibility);
            }
            using (var phone = new PhoneSession())
            {
                string file = phone.AddMp4("clip.mp4", 5000);
                phone.Start();
                // The file disappears after its tile was built. Tapping the main video element
                // then keeps the start page and switches to the no-videos text.
                File.Delete(file);
                Device.Tap(phone.Find<MediaElement>("Video"));

                Assert.IsType<SelectRecentVideo>(phone.Page);
                Assert.Equal(Visibility.Visible, phone.Find<TextBlock>("NoVideos").Visibility);
            }
        }
    }
}
