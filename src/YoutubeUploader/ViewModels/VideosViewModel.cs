/*
 * Reads all videos and returns them grouped by month, doing the full load again on every read of
 * GroupedVideos.
 */
using System.Collections.Generic;
using System.Linq;
using YoutubeUploader.Models;
using YoutubeUploader.Services;
using YoutubeUploader.Utils;
using YoutubeUploader.Helpers;

namespace YoutubeUploader.ViewModels
{
    class VideosViewModel
    {
        public List<KeyedList<string, Video>> GroupedVideos
        {
            get
            {
                // Blocks the calling thread until the asynchronous fetch finishes.
                var videos = AsyncHelpers.RunSync(() => DataService.GetVideos());

                // Sorting before grouping puts groups and the items inside each group in timestamp
                // order. The "y" format gives month-and-year text for the current culture, so
                // videos from the same month of the same year share one group.
                var videosGroupedByMonth = from video in videos
                                           orderby video.TimeStamp
                                           group video by video.TimeStamp.ToString("y") into videosByMonth
                                           select new KeyedList<string, Video>(videosByMonth);

                return new List<KeyedList<string, Video>>(videosGroupedByMonth);
            }
        }
    }
}
