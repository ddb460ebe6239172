/*
 * Shows up to thirteen of the newest video files, read from the saved pictures folder and the
 * pictures library, as a grid of thumbnails, and plays the newest one in a preview element that
 * pauses itself after fifteen seconds. On each arrival, OnNavigatedTo re-reads the files and
 * compares them with the cached list. When they differ, the grid cells are collapsed and
 * ReadRecentVideos rebuilds _videos. UpdateVideosGrid then sorts the files newest first into
 * _sortedVideos, shows the needed cells, and fills their thumbnails and the preview source.
 * Tapping a thumbnail or the preview opens the trim page with that file's path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Windows.Media.Imaging;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using YoutubeUploader.Resources;
using Microsoft.Phone.Info;
using YoutubeUploader.Utils;
using System.Windows.Navigation;
using YoutubeUploader.ModelClasses;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Media.PhoneExtensions;
using Windows.Storage;
using System.Windows.Input;

namespace YoutubeUploader
{
    public partial class SelectRecentVideo : PhoneApplicationPage
    {
        #region Private Members

        /// <summary>
        /// Seconds the preview plays after it opens before VideoTimer_Tick pauses it.
        /// </summary>
        private const int _VIDEO_PREVIEW_AUTOPAUSE_INTERVAL = 15;
        /// <summary>
        /// Number of grid cells; cells are found by the names Video1 to Video13 and Image1 to
        /// Image13, so indexes 0 to 12 map onto them.
        /// </summary>
        private const int _maxAmountOfRecentVideos = 13;
        private List<StorageFile> _videos;
        /// <summary>
        /// Deferred query over _videos, sorted again on each Count or ElementAt call, so it
        /// reflects later changes to _videos such as a removal in IfSomeFileRemoved.
        /// </summary>
        private IOrderedEnumerable<StorageFile> _sortedVideos;
        /// <summary>
        /// Static, so every instance of the page shares one timer; the Tick handler is attached on
        /// arrival and detached on leaving.
        /// </summary>
        private static readonly DispatcherTimer _videoTimer = new DispatcherTimer();

        #endregion Private Members

        #region Initialization and Navigation
        public SelectRecentVideo()
        {
            InitializeComponent();
            _videoTimer.Interval = TimeSpan.FromSeconds(_VIDEO_PREVIEW_AUTOPAUSE_INTERVAL);
            Loaded += new RoutedEventHandler(MainPage_Loaded);
        }

        /// <summary>
        /// Fires once the interval has passed after Video_MediaOpened started the timer; stopping
        /// it means it pauses the preview once per start.
        /// </summary>
        private void VideoTimer_Tick(object sender, EventArgs e)
        {
            Video.Pause();
            _videoTimer.Stop();
        }

        /// <summary>
        /// Sets localized text on the first two menu items, which are taken to be About and
        /// Feedback; a bar with fewer items is left unchanged.
        /// </summary>
        private void MainPage_Loaded(object sender, RoutedEventArgs e)
        {
            if (ApplicationBar != null)
            {
                if (ApplicationBar.MenuItems.Count >= 2)
                {
                    ApplicationBarMenuItem aboutMenuItem = (ApplicationBarMenuItem)ApplicationBar.MenuItems[0];
                    ApplicationBarMenuItem feedbackMenuItem = (ApplicationBarMenuItem)ApplicationBar.MenuItems[1];

                    aboutMenuItem.Text = YoutubeUploader.Resources.AppResources.NLYouTubeUploadAboutMenuItemText;
                    feedbackMenuItem.Text = YoutubeUploader.Resources.AppResources.NLYouTubeUploadFeedbackMenuItemText;
                }
            }
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            // Clears a rotation left by an earlier portrait preview, so Video_MediaOpened decides
            // the angle again for the current file.
            if (MediaElementRotateTransform.Angle == 90)
            {
                MediaElementRotateTransform.Angle = 0;
            }

            bool videoChanged = IfVideosChanged();

            UpdateUIOnVideoListChange(videoChanged);

            // On back navigation the preview source is set again to the newest file, so the
            // preview is opened again.
            if (e.NavigationMode == NavigationMode.Back)
            {
                try
                {
                    if (_sortedVideos != null && _sortedVideos.Count() > 0)
                    {
                        Video.Source = new Uri(_sortedVideos.FirstOrDefault().Path);
                    }
                }
                catch (ArgumentNullException)
                {
                }

                catch (OverflowException)
                {
                }
            }

            // Kept hidden here; Video_MediaOpened starts VideoStoryboard once the media is open.
            Video.Opacity = 0;
            // Added on every arrival and removed in OnNavigatingFrom, so the shared timer carries
            // this handler once while the page is shown.
            _videoTimer.Tick += VideoTimer_Tick;
        }

        private void UpdateUIOnVideoListChange(bool changed)
        {
            if (changed)
            {
                // All thirteen cells are collapsed first, so a shorter new list leaves no stale
                // cells; UpdateVideosGrid then shows only as many as there are files.
                for (int item = 0; item < _maxAmountOfRecentVideos; item++)
                {
                    GridItemVisibility(item, Visibility.Collapsed);
                }

                ReadRecentVideos();
            }
        }

        protected override void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
            base.OnNavigatingFrom(e);

            // Stops the animation and the timer so no pause fires after the page is left.
            VideoStoryboard.Stop();
            _videoTimer.Stop();
            _videoTimer.Tick -= VideoTimer_Tick;
        }

        #endregion Initialization and Navigation

        #region Read Videos

        private void ReadRecentVideos()
        {
            // A fresh list each time, filled from saved pictures first and then the library;
            // IfVideosChanged reads in the same order and compares by position.
            _videos = new List<StorageFile>();

            // RunSync blocks until the asynchronous read has finished.
            _videos.AddRange(AsyncHelpers.RunSync<List<StorageFile>>(() => Utils.Utils.ReadSavedPicturesAsync()));           
            _videos.AddRange(AsyncHelpers.RunSync<List<StorageFile>>(() => Utils.Utils.ReadPicturesLibraryAsync()));

            if (_videos.Count() > 0)
            {
                NoVideos.Visibility = Visibility.Collapsed;
                RecentVideos.Visibility = Visibility.Visible;
                AllVideos.Visibility = Visibility.Collapsed;

                // More files than cells, for example 20, also shows the link to the full list
                // page.
                if (_videos.Count() > _maxAmountOfRecentVideos)
                {
                    AllVideos.Visibility = Visibility.Visible;
                }

                UpdateVideosGrid();
            }
            else
            {
                // Null marks an empty list; Video_Tap checks for it before using the grid.
                _sortedVideos = null;

                RecentVideos.Visibility = Visibility.Collapsed;
                AllVideos.Visibility = Visibility.Collapsed;
                NoVideos.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Returns true when no list is cached yet, when the counts differ, or when any position
        /// differs in name or creation time. The lists are compared unsorted in read order, so a
        /// change of order alone also counts as a change.
        /// </summary>
        private bool IfVideosChanged()
        {
            bool videosChanged = false;

            if (_videos == null)
            {
                videosChanged = true;
            }
            else
            {
                List<StorageFile> tempList = new List<StorageFile>();

                tempList.AddRange(AsyncHelpers.RunSync<List<StorageFile>>(() => Utils.Utils.ReadSavedPicturesAsync()));
                tempList.AddRange(AsyncHelpers.RunSync<List<StorageFile>>(() => Utils.Utils.ReadPicturesLibraryAsync()));

                if (_videos.Count == tempList.Count)
                {
                    for (int i = _videos.Count - 1; i >= 0; i--)
                    {
                        if (!(_videos[i].Name.Equals(tempList[i].Name)) || DateTimeOffset.Compare(_videos[i].DateCreated, tempList[i].DateCreated) != 0)
                        {
                            videosChanged = true;
                            break;
                        }
                    }
                }
                else
                {
                    videosChanged = true;
                }
            }

            return videosChanged;
        }

        #endregion Read Videos

        #region UI Configuration

        private void UpdateVideosGrid()
        {
            // Newest creation time first, so index 0 is the file shown in the preview and in the
            // first cell.
            _sortedVideos = _videos.OrderByDescending(file => file.DateCreated);

            int _itemStartIndex = 0;
            // The smaller of the file count and thirteen: 5 files show 5 cells, 20 files show 13.
            int _itemsToLoad = ((_sortedVideos.Count() > _maxAmountOfRecentVideos) ? _maxAmountOfRecentVideos : _sortedVideos.Count());

            for (int item = _itemStartIndex; item < _itemsToLoad; item++)
            {
                GridItemVisibility(item, Visibility.Visible);
            }

            LoadRecentVideos();
        }

        private void GridItemVisibility(int index, Visibility visibility)
        {
            // Index 0 maps to the element named Video1.
            Grid gridItem = (Grid)FindName("Video" + (index + 1));
            gridItem.Visibility = visibility;
        }

        private void LoadRecentVideos()
        {
            int _itemStartIndex = 0;
            int _itemsToLoad = ((_sortedVideos.Count() > _maxAmountOfRecentVideos) ? _maxAmountOfRecentVideos : _sortedVideos.Count());

            for (int item = _itemStartIndex; item < _itemsToLoad; item++)
            {
                SetThumbnailSource(item);
            }

            // Only reached with a non-empty list, so element 0 exists.
            SetVideoPath(_sortedVideos.ElementAt(0).Path);
        }

        /// <summary>
        /// Async void: the loop in LoadRecentVideos does not wait, so thumbnails can arrive in any
        /// order.
        /// </summary>
        private async void SetThumbnailSource(int index)
        {
            Image imageElement = (Image)FindName("Image" + (index + 1));

            if (imageElement != null)
            {
                // The first cell asks for a SingleItem thumbnail, the others for ListView ones.
                imageElement.Source = await Utils.Utils.GetThumbnailAsync(_sortedVideos.ElementAt(index).Path, ((index == 0) ? Windows.Storage.FileProperties.ThumbnailMode.SingleItem : Windows.Storage.FileProperties.ThumbnailMode.ListView));

                // The default icon is used only when no thumbnail came back and GetVideoDuration
                // returns a non-empty string.
                if ((imageElement.Source == null) && Utils.Utils.GetVideoDuration(_sortedVideos.ElementAt(index).Path) != string.Empty)
                {
                    imageElement.Source = new BitmapImage(new Uri("/Icons/default.png", UriKind.Relative));
                }

                // The path in Tag is what Thumbnail_Tap and, for Image1, Video_Tap pass on.
                imageElement.Tag = _sortedVideos.ElementAt(index).Path;
                // The grid is rebuilt on each change, so the handler is removed before it is added
                // and one tap navigates once.
                imageElement.Tap -= Thumbnail_Tap;
                imageElement.Tap += Thumbnail_Tap;
            }
        }

        private void Thumbnail_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            Image imageElement = sender as Image;
            // Tag holds the file path set in SetThumbnailSource.
            DispatchNextNavigation((string)imageElement.Tag);
        }

        /// <summary>
        /// If the Uri cannot be built the exception is swallowed and the preview keeps its previous
        /// source.
        /// </summary>
        private void SetVideoPath(string path)
        {
            try
            {
                Video.Source = new Uri(path, UriKind.RelativeOrAbsolute);
            }
            catch (Exception)
            {
            }
        }

        #endregion UI Configuration

        #region UI Methods

        private void AllVideos_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            NavigationService.Navigate(new Uri("/Pages/SelectAllVideos.xaml", UriKind.Relative));
        }

        private void Video_MediaOpened(object sender, RoutedEventArgs e)
        {
            if (_sortedVideos.Count() > 0)
            {
                Image _imageElement = (Image)FindName("Image1");
                if (_imageElement != null)
                {
                    // Orientation is judged from the Image1 thumbnail; a portrait video is turned
                    // 90 degrees about the centre of the Video1 cell.
                    if (Utils.Utils.VideoOrientation(_imageElement) == "portrait")
                    {
                        MediaElementRotateTransform.CenterX = this.Video1.ActualWidth / 2.0;
                        MediaElementRotateTransform.CenterY = this.Video1.ActualHeight / 2.0;
                        MediaElementRotateTransform.Angle = 90;
                    }

                    // Storyboard and timer start together, so the preview pauses fifteen seconds
                    // after it opens.
                    VideoStoryboard.Begin();
                    _videoTimer.Start();
                }
            }
        }
        #endregion UI Methods

        #region Events

        private void Video_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // Check if some video file is removed from the disk outside of the application.
            // If so, re-read the video list.

            if (IfSomeFileRemoved())
            {
                // Rebuilds the list and grid from disk without the missing file.
                ReadRecentVideos();
            }

            // A rebuild with nothing left sets _sortedVideos to null.
            if (_sortedVideos != null && _sortedVideos.Count() > 0)
            {
                Image _imageElement = (Image)FindName("Image1");
                if (_imageElement != null)
                {
                    // Image1 holds the newest file, the same one shown in the preview.
                    DispatchNextNavigation((string)_imageElement.Tag);
                }
            }
        }

        /// <summary>
        /// Stops at the first missing file and removes only that one; the break comes right after
        /// the removal, so the enumeration does not go on over the changed list.
        /// </summary>
        private bool IfSomeFileRemoved()
        {
            bool fileRemoved = false;

            foreach (var video in _videos)
            {
                if (!((Utils.Utils.FileExisting(video.Path))))
                {
                    _videos.Remove(video);
                    fileRemoved = true;
                    break;
                }
            }

            return fileRemoved;
        }

        private void DispatchNextNavigation(string fullFilePath)
        {
            // Before Navigating to Next page check if the file we picked exist.
            // There might be cases where we may run out of space and the save operation went wrong.

            if (!string.IsNullOrEmpty(fullFilePath) && Utils.Utils.FileExisting(fullFilePath))
            {
                // The path is escaped, so characters such as '&' or '#' in a file path reach the
                // next page as they are.
                NavigationService.Navigate(new Uri("/Pages/TrimmedVideoPreview.xaml?filePath=" + Uri.EscapeDataString(fullFilePath), UriKind.Relative));
            }
        }

        // Handler for About menu item selection - Navigates to About.xaml.
        private void AppBarAbout_Click(object sender, EventArgs e)
        {
            // Logs the activity before navigating.
            Utils.Utils.NACLogUserActivityData(App.Current.AsyncAnalytic, "SelectAllVideos", "GoToAboutPage");
            NavigationService.Navigate(new Uri(@"/Pages/About.xaml", UriKind.Relative));
        }

        private void AppBarFeedback_Click(object sender, EventArgs e)
        {
            Utils.Utils.NACLogUserActivityData(App.Current.AsyncAnalytic, "SelectAllVideos", "GoToFeedbackPage");

            // The feedback action is handled by the NPSConfig singleton.
            NPSConfig.Instance.NPSLaunchClickAction();
        }

        #endregion Events
    }
}
