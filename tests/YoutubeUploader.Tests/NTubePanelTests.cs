/*
 * Checks how the NTube panels render feed pages and single entries inside a started phone session.
 * The checks compare plain strings: FeedPage builds Atom entries whose published times step back
 * one day each from a fixed reference time, and Shown flattens the visible text of a panel's
 * visual tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml.Linq;
using NTube;
using Xunit;

namespace YoutubeUploader.Tests
{
    public class NTubePanelTests
    {
        static readonly XNamespace Atom = "http://www.w3.org/2005/Atom";
        /// <summary>
        /// Serves as the feed time and as the base of every published time, so page[i] is exactly i
        /// days old whatever the real clock says.
        /// </summary>
        static readonly DateTime Now = new DateTime(2013, 5, 20, 10, 0, 0, DateTimeKind.Utc);

        /// <summary>A feed page of videos, the i-th published i days before the feed's time.</summary>
        static YouTubeLocalVideoCollection FeedPage(int count)
        {
            var page = new YouTubeLocalVideoCollection();
            for (int i = 0; i < count; i++)
            {
                // Each entry holds only published and title, written in the round-trip "o" format
                // so the UTC kind survives parsing; Now is passed as the second constructor
                // argument.
                page.Add(new Video(new XElement(Atom + "entry", new XElement(Atom + "published", Now.AddDays(-i).ToString("o")), new XElement(Atom + "title", "video" + i)), Now.ToString("o")));
            }
            return page;
        }

        /// <summary>The texts of the visible text blocks under the element.</summary>
        static IEnumerable<string> Shown(DependencyObject element)
        {
            // Only the block's own Visibility is checked, so a visible block under a collapsed
            // parent is still yielded.
            if (element is TextBlock text && text.Visibility == Visibility.Visible) yield return text.Text;
            // Children are walked depth-first in index order, so the texts follow the visual
            // tree's order, which the sequence-equality asserts rely on.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
                foreach (string s in Shown(VisualTreeHelper.GetChild(element, i))) yield return s;
        }

        [Fact]
        public void Collection_panels_show_more_after_a_full_page_cap_the_minimal_view_and_say_when_empty()
        {
            using (var phone = new PhoneSession())
            {
                // The app is started before any panel is built, so the panels are created inside
                // the running session.
                phone.Start();

                var full = new FullCollectionStackPanel(true, true);
                // A page of 15 entries counts as full here: all 15 are kept and a "more" text
                // shows, while 14 entries show none.
                full.Add(FeedPage(15));
                Assert.Equal(15, full.Count());
                Assert.Contains("more", Shown(full));
                var partial = new FullCollectionStackPanel(true, true);
                partial.Add(FeedPage(14));
                Assert.DoesNotContain("more", Shown(partial));

                var minimal = new MinimalCollectionStackPanel(false, false);
                minimal.Add(FeedPage(5));
                // The minimal panel keeps the first three entries in feed order and shows "more"
                // only when entries were left out; exactly three shows none.
                Assert.Equal(new[] { "video0", "video1", "video2" }, minimal.Videos().GetEnumerator().Cast<Video>().Select(v => v.title));
                Assert.Contains("more", Shown(minimal));
                var exact = new MinimalCollectionStackPanel(false, false);
                exact.Add(FeedPage(3));
                Assert.DoesNotContain("more", Shown(exact));

                var empty = new FullCollectionStackPanel(true, true);
                empty.Add(FeedPage(0));
                // Exactly one visible text is expected, so neither "more" nor any other block may
                // be visible beside the empty message.
                Assert.Equal(new[] { "No videos were found" }, Shown(empty));
            }
        }

        [Fact]
        public void Video_and_comment_entries_say_how_long_ago_they_were_published()
        {
            using (var phone = new PhoneSession())
            {
                phone.Start();
                var page = FeedPage(15);

                // page[1] is one day old and page[13] thirteen days old, which is expected to read
                // as one week.
                Assert.Contains("1 day ago", Shown(new VideoStackPanel((Video)page[1])));
                Assert.Contains("1 week ago", Shown(new VideoStackPanel((Video)page[13])));

                // Comments are dated by updated, not published; 121 minutes before the real clock
                // is expected to read as 2 hours.
                var comment = new Comment(new XElement(Atom + "entry", new XElement(Atom + "updated", DateTime.UtcNow.AddMinutes(-121).ToString("o")),
                    new XElement(Atom + "content", "nice"), new XElement(Atom + "author", new XElement(Atom + "name", "ann"))));
                // The visible texts come in this order: content, author name, then age.
                Assert.Equal(new[] { "nice", "ann", "2 hours ago" }, Shown(new CommentStackPanel(comment)));
            }
        }
    }
}
