/*
 * Runs the preview page's upload flow against the session's server. It covers opening a tile,
 * signing in, posting metadata and sending the file. It also covers what holds or stops an upload:
 * the network type, the battery level, the video length and the progress context menu. Each step
 * acts through Device and then waits with phone.Until, or runs the dispatcher with Pump, until the
 * server's records or the page reach the expected state. Done takes a progress value of exactly 1
 * on the preview page as a finished upload.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Net.NetworkInformation;
using Microsoft.Phone.Shell;
using WindowsPhone;
using Xunit;
using YoutubeUploader.Resources;
using YouTubeUploader;

namespace YoutubeUploader.Tests
{
    public class UploadTests
    {
        /// <summary>
        /// Buttons are read by index: 0 starts the upload and 1 opens the attributes page.
        /// </summary>
        static ApplicationBarIconButton Button(PhoneSession phone, int index)
        {
            return (ApplicationBarIconButton)phone.Page.ApplicationBar.Buttons[index];
        }

        /// <summary>Goes back to the start page (starting the app the first time) and opens the tile's preview.</summary>
        static void OpenPreview(PhoneSession phone, int tile = 1)
        {
            // The app is started only on first use. Later calls press back until the start page is
            // on top, draining the dispatcher after each press so the navigation completes before
            // the page is checked again.
            if (phone.App == null)
            {
                phone.Start();
            }
            while (!(phone.Page is SelectRecentVideo))
            {
                Device.PressBack();
                Deployment.Current.Dispatcher.RunUntilIdle();
            }
            Device.Tap(phone.Find<Image>("Image" + tile));
            // The wait also requires the upload button to be enabled, since the clicks that follow
            // need it.
            phone.Until(() => phone.Page is TrimmedVideoPreview && Button(phone, 0).IsEnabled);
        }

        static bool Done(PhoneSession phone)
        {
            return phone.Page is TrimmedVideoPreview && phone.Find<ProgressBar>("UploadingProgressBar").Value == 1;
        }

        static bool StatusPanelShown(PhoneSession phone)
        {
            return phone.Page is TrimmedVideoPreview && phone.Find<Grid>("UploadingStatusPanel").Visibility == Visibility.Visible;
        }

        /// <summary>Uploads the first tile, signing in on the way, and waits for the default view.</summary>
        static void SignInAndUpload(PhoneSession phone)
        {
            OpenPreview(phone);
            Device.Click(Button(phone, 0));
            phone.Until(() => phone.Page is AuthenticationPage);
            phone.Until(() => Done(phone));
            // After progress reaches 1, the test also waits for the status panel to hide, so the
            // page is back in its default view for the next step.
            phone.Until(() => !StatusPanelShown(phone));
        }

        /// <summary>Runs the UI for a while (long enough for an unheld upload to finish).</summary>
        static void Pump()
        {
            // The condition never holds, so the dispatcher always runs for the full 300 ms.
            Deployment.Current.Dispatcher.RunUntil(() => false, TimeSpan.FromMilliseconds(300));
        }

        /// <summary>Uploads the first tile with the context menu opened at once, before the refreshed token arrives:
        /// the metadata goes up, the file is held at the gate after its first block.</summary>
        static void UploadPaused(PhoneSession phone, int posts)
        {
            // posts counts every upload the server recorded in this session, earlier ones
            // included; after one finished upload, the held one makes it 2.
            OpenPreview(phone);
            Device.Click(Button(phone, 0));
            Device.Open(phone.Find<ContextMenu>("UploadProgressContextMenu"));
            phone.Until(() => phone.Google.Uploads.Count == posts);
            Pump();
        }

        [Fact]
        public void Title_and_privacy_kept_by_ok_and_by_back_reach_the_uploads_metadata()
        {
            using (var phone = new PhoneSession())
            {
                // The third argument makes the file 200000 bytes long.
                phone.AddMp4("clip.mp4", 5000, 200000);
                OpenPreview(phone);

                Device.Click(Button(phone, 1));
                phone.Until(() => phone.Page is UploadAttributes);
                phone.Find<TextBox>("UploadVideoTitle").Text = "Holiday";
                // The switch starts checked, and one click leaves it unchecked. A second click
                // below checks it again, which the server records as private.
                Device.Click(phone.Find<ToggleSwitch>("PrivacySwitch"));
                // The third child of the content panel's first stack panel is the OK control.
                Device.Click(((StackPanel)phone.Find<Grid>("ContentPanel").Children[0]).Children[2]);
                phone.Until(() => phone.Page is TrimmedVideoPreview);

                Device.Click(Button(phone, 1));
                phone.Until(() => phone.Page is UploadAttributes);
                Assert.Equal("Holiday", phone.Find<TextBox>("UploadVideoTitle").Text);
                Assert.False(phone.Find<ToggleSwitch>("PrivacySwitch").IsChecked);
                // Non-ASCII letters plus &, < and > must reach the server's metadata exactly as
                // typed.
                phone.Find<TextBox>("UploadVideoTitle").Text = "Phở & Bún <ngon>";
                Device.Click(phone.Find<ToggleSwitch>("PrivacySwitch"));
                // Leaving with back is expected to keep the edits just as OK does.
                Device.PressBack();
                phone.Until(() => phone.Page is TrimmedVideoPreview);

                Device.Click(Button(phone, 0));
                phone.Until(() => phone.Google.Uploads.Count == 1);
                Assert.Equal("Phở & Bún <ngon>", phone.Google.Uploads[0].Title);
                Assert.Equal("private", phone.Google.Uploads[0].Privacy);
                phone.Until(() => Done(phone));
            }
        }

        [Fact]
        public void Upload_signs_in_posts_the_metadata_puts_the_file_and_the_next_one_refreshes_the_token()
        {
            using (var phone = new PhoneSession())
            {
                // Title and slug come from the file name, privacy defaults to private, and the
                // server must receive the file's exact bytes.
                string file = phone.AddMp4("clip.mp4", 5000, 300000);
                SignInAndUpload(phone);

                var upload = phone.Google.Uploads.Single();
                Assert.Equal("private", upload.Privacy);
                Assert.Equal("clip.mp4", upload.Title);
                Assert.Equal("clip.mp4", upload.Slug);
                Assert.Equal(File.ReadAllBytes(file), upload.Bytes);
                Assert.Equal(phone.Google.UserName, OAuth2AccountHelper.OAuth2UserName);
                Assert.True(OAuth2AccountHelper.HasOAuth2RefreshToken());
                // After a finished upload the button stays disabled until a preview is opened
                // again.
                Assert.False(Button(phone, 0).IsEnabled);

                OpenPreview(phone);
                Device.Click(Button(phone, 0));
                phone.Until(() => Done(phone) && phone.Google.Uploads.Count(u => u.Bytes != null) == 2);
                // There is only one auth request across both uploads, so the second upload does
                // not sign in again.
                Assert.Single(phone.Google.Requests, r => r.Path.StartsWith("/o/oauth2/auth"));
            }
        }

        [Fact]
        public void Upload_refuses_videos_over_15_minutes_asks_before_long_cellular_ones_and_stops_at_a_refused_sign_in()
        {
            using (var phone = new PhoneSession())
            {
                // The longer clip is one millisecond over 15 minutes and is the newer file, so it
                // is tile 1; the other clip is tile 2.
                phone.AddMp4("long.mp4", 900001);
                phone.AddMp4("clip.mp4", 15001, ageDays: 1);
                OpenPreview(phone, 1);
                Device.Click(Button(phone, 0));
                // The too-large dialog is shown during the click itself, before any request.
                Assert.Equal(AppResources.NLYouTubeUploadTooLargeDialogTitleText, Device.MessageBoxesShown.Single()[0]);

                Device.ChangeNetwork(NetworkInterfaceType.MobileBroadbandGsm);
                OpenPreview(phone, 2);
                // Cancel is queued as the answer to the slow-upload question, so nothing is sent.
                Device.MessageBoxAnswers.Enqueue(MessageBoxResult.Cancel);
                Device.Click(Button(phone, 0));
                Assert.Equal(AppResources.NLYouTubeUploadSlowUploadDialogTitleText, Device.MessageBoxesShown[1][0]);
                Pump();
                Assert.IsType<TrimmedVideoPreview>(phone.Page);
                Assert.Empty(phone.Google.Requests);

                // With sign-in refused, the flow must stop on the authentication page after
                // exactly two requests and no upload.
                phone.Google.RefuseSignIn = true;
                Device.Click(Button(phone, 0));
                phone.Until(() => phone.Google.Requests.Any(r => r.Path.StartsWith("/o/oauth2/approval")));
                Pump();
                Assert.IsType<AuthenticationPage>(phone.Page);
                Assert.Equal(2, phone.Google.Requests.Count);
                Assert.Empty(phone.Google.Uploads);
            }
        }

        [Fact]
        public void Low_battery_and_a_lost_wlan_hold_the_upload_until_the_message_is_answered_ok_and_the_wlan_returns()
        {
            using (var phone = new PhoneSession())
            {
                phone.AddMp4("clip.mp4", 5000, 300000);
                // At 5 percent battery the low-battery message appears, and the queued Cancel
                // answers it.
                Device.BatteryPercent = 5;
                Device.MessageBoxAnswers.Enqueue(MessageBoxResult.Cancel);
                OpenPreview(phone);
                Device.Click(Button(phone, 0));
                phone.Until(() => phone.Google.Uploads.Count == 1);
                Pump();
                // The low-battery message was dismissed: the file's one 1 MB block waits at the gate.
                Assert.Equal(0, phone.Find<ProgressBar>("UploadingProgressBar").Value);

                // With no network, the status switches to waiting while progress stays at 0.
                Device.ChangeNetwork(NetworkInterfaceType.None);
                Pump();
                Assert.Equal(AppResources.NLYouTubeUploadWaitingText, phone.Find<TextBlock>("UploadingStatus").Text);
                Assert.Equal(0, phone.Find<ProgressBar>("UploadingProgressBar").Value);

                // Wi-Fi back: the battery is checked again and this time the message is answered OK.
                Device.ChangeNetwork(NetworkInterfaceType.Wireless80211);
                phone.Until(() => Done(phone));
                // Exactly two messages are shown, both low-battery ones, and no other dialog
                // appears.
                Assert.Equal(new[] { AppResources.NLYouTubeUploadLowBatteryDialogTitleText, AppResources.NLYouTubeUploadLowBatteryDialogTitleText },
                    Device.MessageBoxesShown.Select(m => m[0]));
            }
        }

        [Fact]
        public void Context_menu_pauses_resumes_and_cancels_the_upload()
        {
            using (var phone = new PhoneSession())
            {
                // On cellular the file goes in 5 KB blocks, each followed by the upload's gate.
                string file = phone.AddMp4("clip.mp4", 10000, 300000);
                // The first upload runs on Wi-Fi and also signs in. The switch to cellular comes
                // afterwards, so only later uploads go in small blocks.
                SignInAndUpload(phone);
                Device.ChangeNetwork(NetworkInterfaceType.MobileBroadbandGsm);

                UploadPaused(phone, 2);
                // Cancelling the held second upload hides the status panel at once.
                Device.Click(phone.Find<MenuItem>("ContextMenuItemCancel"));
                Assert.False(StatusPanelShown(phone));
                // The cancelled upload is broken off at once: its file never arrives.
                phone.Until(() => phone.Google.Requests.Count(r => r.Method == "PUT") == 2);
                Assert.Null(phone.Google.Uploads[1].Bytes);

                // After a logout the same page uploads again; the cancelled upload does not fail it.
                Device.Open(phone.Page.ApplicationBar);
                // MenuItems[1] is the logout item, reached after opening the application bar; the
                // upload after it becomes the server's third.
                Device.Click(phone.Page.ApplicationBar.MenuItems[1]);
                Device.Click(Button(phone, 0));
                phone.Until(() => Done(phone) && phone.Google.Uploads.Count == 3 && phone.Google.Uploads[2].Bytes != null);
                Assert.DoesNotContain(Device.MessageBoxesShown, m => m[0] == AppResources.NLYouTubeUploadUploadFailedDialogTitleText);
                Assert.Null(phone.Google.Uploads[1].Bytes);

                // The fourth upload is held after its metadata, so the status reads paused with no
                // progress and no bytes yet.
                UploadPaused(phone, 4);
                Assert.Equal(AppResources.NLYouTubeUploadPausedText, phone.Find<TextBlock>("UploadingStatus").Text);
                Assert.Equal(0, phone.Find<ProgressBar>("UploadingProgressBar").Value);
                Assert.Null(phone.Google.Uploads[3].Bytes);

                // The pause item toggles: clicking it while paused resumes, and the whole file
                // then arrives.
                Device.Click(phone.Find<MenuItem>("ContextMenuItemPause"));
                phone.Until(() => Done(phone) && phone.Google.Uploads[3].Bytes != null);
                Assert.Equal(File.ReadAllBytes(file), phone.Google.Uploads[3].Bytes);
            }
        }

        [Fact]
        public void Logout_forgets_the_account_so_the_next_upload_signs_in_again()
        {
            using (var phone = new PhoneSession())
            {
                phone.AddMp4("clip.mp4", 5000, 200000);
                SignInAndUpload(phone);
                // The items are captured once so their text can be read again after the bar
                // reopens. Item 0 shows the signed-in user name, and after logout it shows the
                // login text.
                var menu = phone.Page.ApplicationBar.MenuItems.Cast<ApplicationBarMenuItem>().ToArray();
                Device.Open(phone.Page.ApplicationBar);
                Assert.Equal(phone.Google.UserName, menu[0].Text);

                Device.Click(menu[1]);
                Device.Open(phone.Page.ApplicationBar);
                Assert.Equal(AppResources.NLYouTubeUploadLoginButtonText, menu[0].Text);
                // The next upload passes through the authentication page again and ends with two
                // uploads that carry bytes.
                Device.Click(Button(phone, 0));
                phone.Until(() => phone.Page is AuthenticationPage);
                phone.Until(() => Done(phone) && phone.Google.Uploads.Count(u => u.Bytes != null) == 2);
            }
        }
    }
}
