/*
 * Shows a list-view thumbnail for a video path: whenever the VideoSource dependency property
 * changes, the static callback fetches the thumbnail for the new path and assigns it to
 * VideoThumbnail.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using YoutubeUploader.Utils;
using Windows.Storage.FileProperties;

namespace YoutubeUploader.Pages
{
    public partial class VideoItemControl : UserControl
    {
        /// <summary>
        /// Registered with a null default; the callback fires only when the value actually changes.
        /// </summary>
        public static readonly DependencyProperty VideoSourceProperty =
            DependencyProperty.Register("VideoSource", typeof(string), typeof(VideoItemControl), new PropertyMetadata(default(string), OnVideoSourceChanged));

        public string VideoSource
        {
            get { return GetValue(VideoSourceProperty) as string; }
            set { SetValue(VideoSourceProperty, value); }
        }

        public VideoItemControl()
        {
            InitializeComponent();
        }

        static void OnVideoSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VideoItemControl control = d as VideoItemControl;   
            // RunSync turns the async thumbnail call into a BitmapImage result that is assigned
            // directly.
            control.VideoThumbnail.Source = AsyncHelpers.RunSync<BitmapImage>(() => Utils.Utils.GetThumbnailAsync((string)e.NewValue, ThumbnailMode.ListView));
        }
    }
}
