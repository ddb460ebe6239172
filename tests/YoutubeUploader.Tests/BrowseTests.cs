using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Net.NetworkInformation;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using Nokia.Analytics;
using WindowsPhone;
using YoutubeUploader.Pages;
using Xunit;

namespace YoutubeUploader.Tests
{
    public class BrowseTests
    {
        [Fact]
        public void All_videos_lists_every_video_under_its_month_in_time_order_and_tapping_one_opens_its_preview()
        {
            using (var phone = new PhoneSession())
            {
                var files = Enumerable.Range(0, 14).Select(i => phone.AddMp4("clip" + i + ".mp4", 5000, ageDays: i * 5)).ToList();
                files.Add(phone.AddMp4("saved.mp4", 5000, ageDays: 75, album: "Saved Pictures/Album"));
                phone.Start();

                Device.Tap(phone.Find<StackPanel>("AllVideos"));
                phone.Until(() => phone.Page is SelectAllVideos && phone.Find<LongListSelector>("VideosLongListSelector").RealizedItems.Count > 0);
                var shown = phone.Find<LongListSelector>("VideosLongListSelector").RealizedItems;
                var expected = files.OrderBy(File.GetLastWriteTime).GroupBy(f => File.GetLastWriteTime(f).ToString("y"))
                    .SelectMany(month => new[] { "[" + month.Key + "]" }.Concat(month.Select(Path.GetFileName)));
                Assert.Equal(expected, shown.Select(e => e is VideoItemControl v ? Path.GetFileName(v.VideoSource) : "[" + ((TextBlock)e).Text + "]"));

                Device.Tap(shown.OfType<VideoItemControl>().Single(v => v.VideoSource == files[14]));
                phone.Until(() => phone.Page is TrimmedVideoPreview);
                Assert.Equal(files[14], phone.Page.NavigationContext.QueryString["filePath"]);
            }
        }

        [Fact]
        public void Share_launch_opens_the_preview_of_the_tokens_file_and_a_launch_without_the_file_id_the_start_page()
        {
            using (var phone = new PhoneSession())
            {
                Device.ShareTokens["token1"] = phone.AddMp4("shared.mp4", 5000, album: "Saved Pictures/Album");
                phone.Start("/Pages/SelectRecentVideo.xaml?Action=ShareContent&FileId=token1");

                Assert.IsType<TrimmedVideoPreview>(phone.Page);
                Assert.Equal(Device.ShareTokens["token1"], phone.Find<MediaElement>("Video").Source.OriginalString);
            }
            using (var phone = new PhoneSession())
            {
                phone.Start("/Pages/SelectRecentVideo.xaml?Action=ShareContent");
                Assert.IsType<SelectRecentVideo>(phone.Page);
            }
        }

        [Fact]
        public void Preview_shows_size_duration_and_network_and_tapping_the_thumbnail_plays_the_file()
        {
            using (var phone = new PhoneSession())
            {
                string file = phone.AddMp4("clip.mp4", 125300, bytes: 3 * 1048576 / 2);
                Device.MediaDuration = path => path == file ? TimeSpan.FromMilliseconds(125300) : TimeSpan.Zero;
                phone.Start();

                Device.Tap(phone.Find<MediaElement>("Video"));
                phone.Until(() => phone.Page is TrimmedVideoPreview && phone.Find<StackPanel>("VideoDetails").Visibility == Visibility.Visible);
                Assert.Equal("02:06", phone.Find<TextBlock>("VideoDuration").Text);
                Assert.Equal("Uploading 1.5 MB...", phone.Find<TextBlock>("UploadingStatus").Text);
                Assert.Equal("Wi-Fi", phone.Find<TextBlock>("NetworkType").Text);

                Device.Tap(phone.Find<Grid>("VideoThumbnailGrid"));
                Assert.Equal(file, Assert.IsType<MediaPlayerLauncher>(Assert.Single(Device.LaunchedTasks)).Media.OriginalString);

                Device.PressBack();
                phone.Until(() => phone.Page is SelectRecentVideo);
                Device.ChangeNetwork(NetworkInterfaceType.MobileBroadbandGsm);
                Device.Tap(phone.Find<MediaElement>("Video"));
                phone.Until(() => phone.Page is TrimmedVideoPreview);
                Assert.Equal("Mobile data", phone.Find<TextBlock>("NetworkType").Text);
            }
        }

        [Fact]
        public void About_shows_the_version_and_feedback_opens_the_review_both_logged()
        {
            using (var phone = new PhoneSession())
            {
                phone.Start();
                var menu = phone.Page.ApplicationBar.MenuItems.Cast<ApplicationBarMenuItem>().ToList();

                Device.Click(menu.Single(m => m.Text == "about"));
                phone.Until(() => phone.Page is About);
                Assert.Equal("Version " + typeof(App).Assembly.GetName().Version, ((TextBlock)phone.Find<StackPanel>("ContentPanel").Children[0]).Text);

                Device.PressBack();
                phone.Until(() => phone.Page is SelectRecentVideo);
                Device.Click(menu.Single(m => m.Text == "feedback"));
                Assert.IsType<MarketplaceReviewTask>(Assert.Single(Device.LaunchedTasks));
                Assert.Equal(new[] { "GoToAboutPage", "GoToFeedbackPage" }, AnalyticsHandleAsyncProxy.Logged.Select(l => l.EventId));
            }
        }
    }
}
