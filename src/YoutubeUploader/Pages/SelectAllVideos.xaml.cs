/*
 * Lists videos so the user can pick one. A VideosViewModel is created only on the first Loaded
 * after construction, tracked by _newPageInstance, so returning to the page keeps the existing
 * list; the list then scrolls to its last item. Tapping an item opens TrimmedVideoPreview with the
 * file path, but only when the file exists and a duration can be read.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using YoutubeUploader.Utils;
using YoutubeUploader.ViewModels;
using YoutubeUploader.Pages;

namespace YoutubeUploader
{
    /// <summary>
    /// Page listing all videos for selection.
    /// </summary>
    public partial class SelectAllVideos : PhoneApplicationPage
    {
        #region Variable declerations
        /// <summary>
        /// True until the page is first navigated away from. Loaded fires again on back-navigation,
        /// and this flag stops the view model being rebuilt then.
        /// </summary>
        bool _newPageInstance { get; set; }
        #endregion

        /// <summary>
        /// Initializes a new instance of the SelectAllVideos class.
        /// </summary>
        public SelectAllVideos()
        {
            InitializeComponent();
            _newPageInstance = true;
            this.Loaded += SelectAllVideos_Loaded;
        }

        protected override void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
            base.OnNavigatingFrom(e);
            _newPageInstance = false;
        }

        private void SelectAllVideos_Loaded(object sender, RoutedEventArgs e)
        {
            if (_newPageInstance)
            {
                VideosViewModel videosViewModel = new VideosViewModel();
                this.DataContext = videosViewModel;
                
                // ItemsSource may be null or empty right after DataContext is set; scrolling only
                // when Count is above zero keeps Count - 1 from indexing an empty list.
                if (VideosLongListSelector.ItemsSource != null && VideosLongListSelector.ItemsSource.Count > 0)
                {
                    VideosLongListSelector.ScrollTo(VideosLongListSelector.ItemsSource[VideosLongListSelector.ItemsSource.Count - 1]);
                }
            }
        }

        private void VideoItemControl_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            VideoItemControl videoItemControl = sender as VideoItemControl;

            // An empty duration string is treated as an unreadable video, so taps on missing or
            // unplayable files do nothing.
            if (videoItemControl != null && (!string.IsNullOrEmpty(videoItemControl.VideoSource) && Utils.Utils.FileExisting(videoItemControl.VideoSource)) &&
                                                Utils.Utils.GetVideoDuration(videoItemControl.VideoSource) != string.Empty)
            {
                string navigateSelectedVideoFrom = "/Pages/TrimmedVideoPreview.xaml?filePath=" + Uri.EscapeDataString(videoItemControl.VideoSource);
                NavigationService.Navigate(new Uri(navigateSelectedVideoFrom, UriKind.Relative));
            }

        }
    }
}
