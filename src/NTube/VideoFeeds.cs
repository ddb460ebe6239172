/*
 * Keeps a static, shared list of standard YouTube feed addresses. Making any instance clears the
 * list and refills it with the same ten addresses in a fixed order. Until the first instance is
 * made, the list is empty.
 */
using System.Collections.Generic;

namespace NTube
{
    public class VideoFeeds
    {
        public VideoFeeds()
        {
            // The list is shared by every instance, so each one fills it afresh.
            List.Clear();
            List.Add("https://gdata.youtube.com/feeds/api/standardfeeds/top_rated");
            List.Add("https://gdata.youtube.com/feeds/api/standardfeeds/top_favorites");
            List.Add("https://gdata.youtube.com/feeds/api/standardfeeds/most_viewed");
            List.Add("https://gdata.youtube.com/feeds/api/standardfeeds/most_shared");
            List.Add("https://gdata.youtube.com/feeds/api/standardfeeds/most_popular");
            List.Add("https://gdata.youtube.com/feeds/api/standardfeeds/most_recent");
            List.Add("https://gdata.youtube.com/feeds/api/standardfeeds/most_discussed");
            List.Add("https://gdata.youtube.com/feeds/api/standardfeeds/most_responded");
            List.Add("https://gdata.youtube.com/feeds/api/standardfeeds/recently_featured");
            List.Add("https://gdata.youtube.com/feeds/api/standardfeeds/on_the_web");             

        }

        /// <summary>
        /// Index positions stay stable because each refill adds the addresses in the same order,
        /// e.g. index 2 is always the most_viewed feed.
        /// </summary>
        public static List<string> List = new List<string>();
    }
}
