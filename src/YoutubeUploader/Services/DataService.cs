/*
 * Builds Video models from storage files, listing saved pictures first and then the pictures
 * library.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using YoutubeUploader.Models;
using YoutubeUploader.Utils;
using Windows.Storage;
using System.Threading.Tasks;

namespace YoutubeUploader.Services
{
    class DataService
    {
        
        public static async Task<List<Video>> GetVideos()
        {
            List<Video> VideosList = new List<Video>();
            var picturesLibrary = new List<StorageFile>();
            // Both reads are appended without checking for overlap, so a file returned by both
            // would appear twice.
            picturesLibrary.AddRange(await Utils.Utils.ReadSavedPicturesAsync());
            picturesLibrary.AddRange(await Utils.Utils.ReadPicturesLibraryAsync());
            
            foreach(var pic in picturesLibrary)
            {
                // DateTime drops the offset from DateCreated and keeps its clock time.
                Video video = new Video { VideoSource = pic.Path, TimeStamp = pic.DateCreated.DateTime };
                VideosList.Add(video);
            }

            return VideosList;
        }
    }
}
