using System;

namespace YoutubeUploader.Models
{
    /// <summary>
    /// A video file of the phone's libraries, as the all-videos list binds to it.
    /// </summary>
    public class Video
    {
        public string VideoSource { get; set; }

        public DateTime TimeStamp { get; set; }
    }
}
