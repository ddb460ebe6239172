/*
 * Covers the NTube model and service classes: parsing of video and comment Atom entries, equality
 * of videos by id, account sign-in and posts against the session's server, storage of the OAuth2
 * settings, and reading durations from video files. Tests that reach the server wait on
 * ManualResetEvent handles set from the classes' events, with a ten-second limit. They must wait
 * because the replies arrive on other threads. Account tests clear the static account state in
 * finally blocks, so later tests start signed out.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using NTube;
using Xunit;

namespace YoutubeUploader.Tests
{
    public class NTubeTests
    {
        /// <summary>
        /// Wraps the body in an Atom entry that declares the media, yt and gd prefixes, and builds
        /// the id as a tag URI ending in the given id. A test can then change the id while reusing
        /// one body.
        /// </summary>
        static XElement Entry(string id, string body)
        {
            return XElement.Parse("<entry xmlns='http://www.w3.org/2005/Atom' xmlns:media='http://search.yahoo.com/mrss/' xmlns:yt='http://gdata.youtube.com/schemas/2007' " +
                "xmlns:gd='http://schemas.google.com/g/2005'><id>tag:youtube.com,2008:" + id + "</id>" + body + "</entry>");
        }

        [Fact]
        public void Feed_and_comment_entries_parse_and_videos_are_equal_by_id()
        {
            // The body sets one of each field the parser reads. The player URL has a second query
            // parameter after v, and the second thumbnail has no yt:name.
            string body = "<published>2013-05-01T10:00:00.000Z</published><title>Clip</title>" +
                "<category scheme='http://gdata.youtube.com/schemas/2007/categories.cat' term='Music' label='Music'/>" +
                "<link rel='alternate' type='text/html' href='https://www.youtube.com/watch?v=abc12'/>" +
                "<author><name>Ann</name><uri>https://gdata.youtube.com/feeds/api/users/ann</uri></author>" +
                "<gd:comments><gd:feedLink href='https://gdata.youtube.com/feeds/api/videos/abc12/comments' countHint='3'/></gd:comments>" +
                "<media:group><media:credit role='uploader' scheme='urn:youtube'>ann</media:credit>" +
                "<media:player url='https://www.youtube.com/watch?v=abc12&amp;feature=player'/>" +
                "<media:thumbnail url='http://i.ytimg.com/vi/abc12/0.jpg' height='360' width='480' yt:name='hqdefault'/>" +
                "<media:thumbnail url='http://i.ytimg.com/vi/abc12/1.jpg' height='90' width='120' time='00:00:30'/>" +
                "<yt:duration seconds='125'/></media:group><yt:statistics favoriteCount='0' viewCount='1234'/>" +
                "<georss:where xmlns:georss='http://www.georss.org/georss' xmlns:gml='http://www.opengis.net/gml'><gml:Point><gml:pos>32.6554 -83.7776</gml:pos></gml:Point></georss:where>";
            var video = new Video(Entry("video:abc12", body));

            // published is kept as the raw string. Duration and view count also come back as
            // strings, and the expected video id matches the v parameter of the player URL.
            Assert.Equal(new[] { "tag:youtube.com,2008:video:abc12", "Clip", "2013-05-01T10:00:00.000Z", "125", "ann", "abc12", "1234" },
                new[] { video.id, video.title, video.published, video.media.ytDuration.seconds, video.media.credits.Single().uploader, video.media.player.VideoId(), video.ytStatistics.viewCount });
            // Missing attributes come through as null or empty, and concatenation turns them into
            // nothing. That gives the trailing space for the first thumbnail, which has no time,
            // and the leading space for the second, which has no name.
            Assert.Equal(new[] { "hqdefault 480 ", " 120 00:00:30" }, video.media.thumbnails.Select(t => t.ytName + " " + t.width + " " + t.time));
            Assert.Equal("Music Music", video.categories.Single().term + " " + video.categories.Single().label);
            Assert.Equal("https://www.youtube.com/watch?v=abc12", video.links.Single().href);
            Assert.Equal("Ann https://gdata.youtube.com/feeds/api/users/ann", video.authors.Single().name + " " + video.authors.Single().uri);
            Assert.Equal("3", video.gdCommentFeed.countHint);
            // The single gml:pos text comes back as two separate coordinate strings.
            Assert.Equal(new[] { "32.6554", "-83.7776" }, video.geoRss.point.Pos);

            // same shares only the id and has an empty body; other shares the body but not the id.
            // So ==, Equals, GetHashCode and Distinct must all follow the id alone.
            var same = new Video(Entry("video:abc12", ""));
            var other = new Video(Entry("video:xyz", body));
            Assert.True(video == same && video.Equals(same));
            Assert.True(video != other && !video.Equals(other) && video != null);
            Assert.Equal(video.GetHashCode(), same.GetHashCode());
            Assert.Single(new[] { video, same }.Distinct());
            // A default Video has no id and equals nothing in either direction. Comparing with
            // null or a string yields false instead of throwing.
            Assert.False(video.Equals(null) || video.Equals("text") || video.Equals(new Video()) || new Video().Equals(video) || new Video() == video);

            // An empty yt:spam element is enough to mark a comment as spam. Without it, isSpam
            // stays false.
            var comment = new Comment(Entry("comment:c1", "<content>Nice</content><author><name>Bob</name></author><yt:spam/>"));
            Assert.Equal("Nice Bob True", comment.content + " " + comment.authors.Single().name + " " + comment.isSpam);
            Assert.False(new Comment(Entry("comment:c2", "<content>Fine</content>")).isSpam);
        }

        [Fact]
        public void Account_signs_in_with_client_login_then_likes_and_subscriptions_reach_the_server()
        {
            using (var phone = new PhoneSession())
            {
                try
                {
                    // Username, Password, AuthToken, UserId and State are static on
                    // YouTubeAccount, while the events are raised on the instance once the
                    // asynchronous steps finish.
                    var account = new YouTubeAccount();
                    var ready = new ManualResetEvent(false);
                    var user = new ManualResetEvent(false);
                    account.OnAuthenticationReady += (s, e) => ready.Set();
                    account.OnGetUserReady += (s, e) => user.Set();
                    YouTubeAccount.Username = phone.Google.Email;
                    YouTubeAccount.Password = phone.Google.Password;
                    // Sign-in raises OnAuthenticationReady, then fetching the user id raises
                    // OnGetUserReady; each handle gets up to ten seconds.
                    account.AuthenticateAndGetUserId();
                    Assert.True(ready.WaitOne(10000) && user.WaitOne(10000));
                    // No request path may contain the password field name, so the password must
                    // not travel in a URL.
                    Assert.DoesNotContain(phone.Google.Requests, r => r.Path.Contains("Passwd"));
                    // The stored AuthToken has to be one that the server issued as a clientlogin
                    // token.
                    Assert.Contains(phone.Google.Tokens, t => t.Kind == "clientlogin" && t.Value == YouTubeAccount.AuthToken);
                    Assert.Equal(phone.Google.UserId, YouTubeAccount.UserId);

                    // Post returns true only when OnPostReady fired. The server then holds both
                    // ratings in sending order and one subscription keyed by the signed-in user's
                    // id.
                    Assert.True(Post(new LikeDislikePost(), p => p.Like("vid1")));
                    Assert.True(Post(new LikeDislikePost(), p => p.DisLike("vid2")));
                    Assert.True(Post(new SubscribePost(), p => p.PostSubscription("channel")));
                    Assert.Equal(new[] { "vid1 like", "vid2 dislike" }, phone.Google.Ratings.Select(r => r.Id + " " + r.Value));
                    var subscription = Assert.Single(phone.Google.Subscriptions);
                    Assert.Equal(phone.Google.UserId + " channel", subscription.Id + " " + subscription.Value);
                }
                finally
                {
                    // Runs even when an assert throws, so the static sign-in does not leak into
                    // later tests.
                    YouTubeAccount.ClearAccount();
                }
            }
        }

        [Fact]
        public void Wrong_password_raises_the_authentication_error_and_posts_without_a_token_fail()
        {
            using (var phone = new PhoneSession())
            {
                try
                {
                    var account = new YouTubeAccount();
                    var failed = new ManualResetEvent(false);
                    account.OnAuthenticationError += (s, e) => failed.Set();
                    YouTubeAccount.Username = phone.Google.Email;
                    // With a wrong password, State ends as Failed and OnAuthenticationError fires.
                    // The like that follows must end in OnPostError and leave the server with no
                    // rating.
                    YouTubeAccount.Password = "wrong";
                    account.AuthenticateAndGetUserId();
                    Assert.True(failed.WaitOne(10000));
                    Assert.Equal(YouTubeAccount.AuthenticationState.Failed, YouTubeAccount.State);

                    Assert.False(Post(new LikeDislikePost(), p => p.Like("vid1")));
                    Assert.Empty(phone.Google.Ratings);
                }
                finally
                {
                    YouTubeAccount.ClearAccount();
                }
            }
        }

        /// <summary>Sends the post; true when it was answered, false when it failed.</summary>
        static bool Post<T>(T post, Action<T> send) where T : YouTubePost
        {
            // Handlers are attached before send runs, so a reply raised at once is not missed.
            // WaitAny returns 0 for ready, 1 for error, or WaitTimeout after ten seconds; a
            // timeout fails the test instead of returning false.
            var ready = new ManualResetEvent(false);
            var error = new ManualResetEvent(false);
            post.OnPostReady += (s, e) => ready.Set();
            post.OnPostError += (s, e) => error.Set();
            send(post);
            int answer = WaitHandle.WaitAny(new WaitHandle[] { ready, error }, 10000);
            Assert.NotEqual(WaitHandle.WaitTimeout, answer);
            return answer == 0;
        }

        [Fact]
        public void Settings_keep_the_oauth2_tokens_encrypted_across_instances()
        {
            try
            {
                // A second instance sees what the first wrote, so the values go through isolated
                // storage rather than instance fields.
                var first = new YouTubeSettings();
                first.OAuth2Token = "access-secret";
                first.OAuth2RefreshToken = "refresh-secret";
                first.OAuth2UserName = "name-secret";
                var second = new YouTubeSettings();
                Assert.Equal(new[] { "access-secret", "refresh-secret", "name-secret" }, new[] { second.OAuth2Token, second.OAuth2RefreshToken, second.OAuth2UserName });

                using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    // Every file in the application's store is read as UTF-8 and must not contain
                    // "-secret", so none of the three values is stored as plain text.
                    string[] files = store.GetFileNames("*");
                    Assert.True(files.Length >= 3);
                    foreach (string name in files)
                    {
                        using (var stream = store.OpenFile(name, FileMode.Open, FileAccess.Read))
                        using (var reader = new StreamReader(stream, Encoding.UTF8))
                        {
                            Assert.DoesNotContain("-secret", reader.ReadToEnd());
                        }
                    }
                }

                // An empty value is stored as well, so a fresh instance reads an empty string
                // rather than the old token.
                second.OAuth2Token = string.Empty;
                Assert.Equal(string.Empty, new YouTubeSettings().OAuth2Token);
                // ClearAccount empties the refresh token and the user name, as seen by new
                // instances.
                second.ClearAccount();
                Assert.Equal(new[] { "", "" }, new[] { new YouTubeSettings().OAuth2RefreshToken, new YouTubeSettings().OAuth2UserName });

                // After the store's files are deleted under a live instance, its getter is
                // expected to return empty. So the getter reads the store each time rather than
                // returning the value it last set.
                second.OAuth2UserName = "name-secret";
                using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    foreach (string name in store.GetFileNames("*"))
                    {
                        store.DeleteFile(name);
                    }
                }
                Assert.Equal(string.Empty, second.OAuth2UserName);
            }
            finally
            {
                // Runs even on a failed assert, so the helper's OAuth2 state from this test does
                // not reach later tests.
                OAuth2AccountHelper.ClearOAuth2AccessToken();
            }
        }

        [Fact]
        public void Media_list_reads_mp4_and_wmv_durations_of_videos_in_the_libraries_subfolders()
        {
            using (var phone = new PhoneSession())
            {
                // The mp4 header gives 5000 ms. The wmv gives 7000 ms of play plus 3000 ms of
                // preroll, and the reported duration is expected without the preroll.
                string mp4 = phone.AddMp4("a.mp4", 5000);
                string wmv = phone.AddWmv("b.wmv", 7000, 3000, album: "Saved Pictures/Album");
                // Three files are expected to give no duration. One is 64 zero bytes with no
                // readable header. The two copies carry a valid header but are ruled out by place
                // or extension: one sits directly in Pictures rather than in an album subfolder,
                // and one ends in .3gp.
                string broken = Path.Combine(phone.Root, "Pictures", "Camera Roll", "broken.mp4");
                File.WriteAllBytes(broken, new byte[64]);
                string loose = Path.Combine(phone.Root, "Pictures", "loose.mp4");
                string other = Path.Combine(phone.Root, "Pictures", "Camera Roll", "a.3gp");
                File.Copy(mp4, loose);
                File.Copy(mp4, other);

                // Durations come back as millisecond strings, empty when none is found.
                Assert.Equal(new[] { "5000", "7000", "", "", "" }, new[] { mp4, wmv, broken, loose, other }.Select(Utils.Utils.GetVideoDuration));
            }
        }
    }
}
