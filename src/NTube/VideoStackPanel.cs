/*
 * Builds one list row for a video: a 120-high panel whose Tag is the Video. The panel holds a
 * two-column grid, with the thumbnail and a duration badge on the left and the title, uploader,
 * age and view count on the right. Most fields are read inside their own try block, so a missing
 * or malformed part leaves that text or image blank instead of stopping the row. After
 * construction, the image is reachable through Thumbnail.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;



namespace NTube
{
    public class VideoStackPanel : StackPanel
    {

        /// <summary>
        /// Created once in the constructor and exposed read-only through Thumbnail.
        /// </summary>
        private Image _thumbnail;

        public Image Thumbnail
        {

            get { return _thumbnail; }

        }



        public VideoStackPanel(Video video)
        {

            // The Video rides on Tag, so code that holds the panel can get back the video it
            // shows.
            this.Tag = video;
            // The fixed row height fits the 90-high thumbnail plus the image's 6 top margin and
            // the grid's 12 bottom margin.
            this.Height = 120;
            this.Margin = new Thickness(12, 0, 12, 0);


            Grid grid = new Grid();
            grid.Margin = new Thickness(0, 0, 0, 12);
            // The left column is fixed at 120, matching the thumbnail's fixed width, while the
            // text column takes the rest.
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(120) });
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });


            // The border and the duration badge are both children of this single-cell grid, so the
            // badge is drawn over the image's bottom-right corner. The black background shows
            // wherever the image does not cover it.
            Grid imageGrid = new Grid();
            imageGrid.Background = new SolidColorBrush(System.Windows.Media.Colors.Black);
            imageGrid.Margin = new Thickness(0, 6, 0, 0);


            _thumbnail = new Image();
            _thumbnail.Margin = new Thickness(0);
            _thumbnail.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            _thumbnail.VerticalAlignment = System.Windows.VerticalAlignment.Center;

            try
            {
                // Takes the first thumbnail whose height text is exactly "90". If none matches,
                // Source stays unset. A null list or a bad URL throws, and the empty catch
                // swallows it.
                foreach (Thumbnail thumb in video.media.thumbnails)
                {
                    if (thumb.height == "90")
                    {
                        _thumbnail.Source = new BitmapImage(new Uri(thumb.url, UriKind.Absolute));
                        break;
                    }
                }
            }
            catch { 
                /** thumbnail is not found */
            }

            // Equal min and max sizes pin the image box to 120 by 90 whatever the bitmap's size.
            // Uniform stretch keeps the aspect ratio, so other ratios are letterboxed against
            // black.
            _thumbnail.MaxWidth = 120;
            _thumbnail.MinWidth = 120;
            _thumbnail.MaxHeight = 90;
            _thumbnail.MinHeight = 90;
            _thumbnail.Stretch = Stretch.Uniform;

            Border imageBorder = new Border();
            imageBorder.BorderThickness = new Thickness(1);
            imageBorder.BorderBrush = (SolidColorBrush)Application.Current.Resources["PhoneSubtleBrush"];
            imageGrid.Children.Add(imageBorder);
            imageBorder.Child = _thumbnail;

            StackPanel durationPanel = new StackPanel();
            durationPanel.Background = new SolidColorBrush(System.Windows.Media.Colors.Black);
            durationPanel.Margin = new Thickness(1);
            // The badge is partly transparent, so the thumbnail under it stays faintly visible.
            durationPanel.Opacity = 0.75;
            durationPanel.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
            durationPanel.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;

            TextBlock durationText = new TextBlock();
            durationText.Foreground = new SolidColorBrush(System.Windows.Media.Colors.White);
            durationText.Margin = new Thickness(6, 0, 6, 3);
            durationText.Text = string.Empty;


            Double seconds = 0;
            // If parsing fails, TryParse sets seconds to 0, so the badge reads "0:00".
            Double.TryParse(video.media.ytDuration.seconds, out seconds);
            TimeSpan videoDuration = TimeSpan.FromSeconds(seconds);
            string formattedDuration = string.Empty;

            // For durations under an hour, minutes are shown without padding, e.g. 75 s gives
            // Minutes 1, Seconds 15 and the text "1:15". Longer ones add hours, e.g. 3725 s gives
            // "1:02:05".
            if (videoDuration.Hours == 0)
            {
                formattedDuration = string.Format("{0:D1}:{1:D2}", videoDuration.Minutes, videoDuration.Seconds);
            }
            else
            {
                formattedDuration = string.Format("{0:D1}:{1:D2}:{2:D2}", videoDuration.Hours, videoDuration.Minutes, videoDuration.Seconds);
            }

            durationText.Text = formattedDuration;
            durationText.Style = (Style)Application.Current.Resources["PhoneTextMediumStyle"];
            durationPanel.Children.Add(durationText);

            imageGrid.Children.Add(durationPanel);


            grid.Children.Add(imageGrid);
            Grid.SetColumn(imageGrid, 0);
            Grid.SetRow(imageGrid, 0);


            StackPanel headerPanel = new StackPanel();
            grid.Children.Add(headerPanel);
            Grid.SetColumn(headerPanel, 1);
            Grid.SetRow(headerPanel, 0);


            TextBlock videoTitle = new TextBlock();
            videoTitle.Style = (Style)Application.Current.Resources["PhoneTextTitle2Style"];
            videoTitle.TextWrapping = TextWrapping.NoWrap;
            // The title stays on one line without wrapping, and MaxHeight clips anything taller
            // than one title line.
            videoTitle.MaxHeight = 45;
            try { videoTitle.Text = video.title; }
            catch
            {
                /** video title not found */
            }
            videoTitle.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            videoTitle.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            headerPanel.Children.Add(videoTitle);

            // author
            Grid authorPanel = new Grid();
            // The Auto column sizes to the word "by", and the star column gives the uploader name
            // the rest of the width.
            authorPanel.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Auto) });
            authorPanel.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });

            TextBlock by = new TextBlock();
            by.Style = (Style)Application.Current.Resources["PhoneTextSubtleStyle"];
            by.TextWrapping = TextWrapping.NoWrap;
            by.Text = "by";
            by.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            authorPanel.Children.Add(by);

            TextBlock author = new TextBlock();
            author.Style = (Style)Application.Current.Resources["PhoneTextAccentStyle"];
            author.TextWrapping = TextWrapping.NoWrap;
            // Uses the first credit's uploader. An empty or null credits list throws, and the
            // author text stays blank.
            try { author.Text = video.media.credits[0].uploader; }
            catch 
            {
                /** video author not found */
            }
            author.Margin = new Thickness(0);
            author.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            authorPanel.Children.Add(author);

            Grid.SetColumn(by, 0);
            Grid.SetColumn(author, 1);

            headerPanel.Children.Add(authorPanel);



            Grid statisticsPanel = new Grid();
            statisticsPanel.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Auto) });
            statisticsPanel.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });

            TextBlock howLongAgo = new TextBlock();
            howLongAgo.Style = (Style)Application.Current.Resources["PhoneTextSubtleStyle"];
            howLongAgo.TextWrapping = TextWrapping.NoWrap;
            howLongAgo.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            // The relative age comes from Utilities comparing video.now with video.published. Any
            // failure leaves this text blank.
            try { howLongAgo.Text = Utilities.HowLongAgo(video.now, video.published); }
            catch 
            {

            }
            statisticsPanel.Children.Add(howLongAgo);

            TextBlock count = new TextBlock();
            count.Margin = new Thickness(0);
            count.Style = (Style)Application.Current.Resources["PhoneTextNormalStyle"];
            count.TextWrapping = TextWrapping.NoWrap;
            count.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;

            try
            {
                // long.Parse throws on null or non-numeric text, which leaves the count blank.
                // "N0" groups thousands by the current culture, e.g. 1234567 becomes "1,234,567
                // views" in en-US, and exactly 1 gets the singular "view".
                long viewsCount = long.Parse(video.ytStatistics.viewCount);

                if (viewsCount == 1)
                {
                    count.Text = viewsCount.ToString("N0") + " view";
                }
                else { 
                    count.Text = viewsCount.ToString("N0") + " views";
                }

            }
            catch 
            {
                /** views count not found */
            }

            statisticsPanel.Children.Add(count);

            // Setting the column after adding the children is fine, because Grid reads these
            // attached values at layout time.
            Grid.SetColumn(howLongAgo, 0);
            Grid.SetColumn(count, 1);

            headerPanel.Children.Add(statisticsPanel);


            // The grid is the panel's only child, so the row's whole content sits inside it.
            this.Children.Add(grid);


        }

    }
}
