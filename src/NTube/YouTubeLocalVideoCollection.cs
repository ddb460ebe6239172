/*
 * Keeps videos in an in-memory list behind the IYouTubeCollection members. Add, Remove and Clear
 * change that list directly, and nothing is fetched from the network.
 */
using System.Collections.Generic;

namespace NTube
{
    public class YouTubeLocalVideoCollection : IYouTubeCollection
    {
        protected List<Video> _videos
        {
            get;
            private set;
        }

        public YouTubeLocalVideoCollection()
        {
            _videos = new List<Video>();
        }

        public int Count()
        {
            return (_videos.Count);
        }

        /// <summary>
        /// An iterator that reads by index and checks Count on each step, so items added during
        /// enumeration are still reached.
        /// </summary>
        public IEnumerable<object> GetEnumerator()
        {
            for (int i = 0; i < _videos.Count; i++)
            {
                yield return _videos[i];
            }
        }

        public object this[int index]
        {
            get { return _videos[index]; }
            // The setter casts to Video, so any other type throws InvalidCastException.
            set { _videos[index] = (Video)value; }
        }

        public void Clear()
        {
            _videos.Clear();
        }

        public void Add(Video video)
        {
            _videos.Add(video);
        }

        public void Remove(Video video)
        {
            _videos.Remove(video);
        }



    }
}
