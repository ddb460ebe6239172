/*
 * Lets the user edit the pending upload's title and privacy. The starting values come from shared
 * state on App.Current, and the edits are written back there when the page is left. Privacy is
 * stored as the strings "private" or "public", but the page decides it from the toggle's Content
 * text. That is why the Checked and Unchecked handlers keep the label in step with IsChecked. The
 * back key and the page's button both save the values the same way, and the button then also goes
 * back one page.
 */
using Microsoft.Phone.Controls;
using System.ComponentModel;
using System.Windows;
using System.Windows.Navigation;
using YoutubeUploader.Resources;
using YoutubeUploader.Utils;

namespace YoutubeUploader
{
    public partial class UploadAttributes : PhoneApplicationPage
    {
        public UploadAttributes()
        {
            InitializeComponent();

            // A null or empty title leaves the text box as the XAML defines it.
            if (!string.IsNullOrEmpty(App.Current.VideoTitle))
            {
               UploadVideoTitle.Text = App.Current.VideoTitle;
            }

            // Any value other than exactly "private", including null or "public", starts the
            // toggle in the off (public) state.
            if (App.Current.VideoPrivacy == "private")
            {
                PrivacySwitch.Content = AppResources.NLYouTubeUploadToggleOnText;
                PrivacySwitch.IsChecked = true;
            }
            else
            {
                PrivacySwitch.Content = AppResources.NLYouTubeUploadToggleOffText;
                PrivacySwitch.IsChecked = false;
            }
        }

        private void PrivacySwitch_Checked(object sender, RoutedEventArgs e)
        {
            // The exit paths read Content, not IsChecked, so the label must follow the toggle
            // whenever it changes.
            if ((string)PrivacySwitch.Content != AppResources.NLYouTubeUploadToggleOnText)
            {
                PrivacySwitch.Content = AppResources.NLYouTubeUploadToggleOnText;
            }
        }

        private void PrivacySwitch_Unchecked(object sender, RoutedEventArgs e)
        {
            if ((string)PrivacySwitch.Content != AppResources.NLYouTubeUploadToggleOffText)
            {
                PrivacySwitch.Content = AppResources.NLYouTubeUploadToggleOffText;
            }
        }

        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            base.OnBackKeyPress(e);
            // set UploadPage fields to textbox entry
            App.Current.VideoTitle = UploadVideoTitle.Text;
            // The on-label maps to "private" and any other label maps to "public".
            App.Current.VideoPrivacy = (string)PrivacySwitch.Content == AppResources.NLYouTubeUploadToggleOnText ? "private" : "public";
        }

        private void AttributesPage_Click(object sender, RoutedEventArgs e)
        {
            // set UploadPage fields to textbox entry
            App.Current.VideoTitle = UploadVideoTitle.Text;
            App.Current.VideoPrivacy = (string)PrivacySwitch.Content == AppResources.NLYouTubeUploadToggleOnText ? "private" : "public";

            // Steps back one entry in the navigation stack after saving.
            Utils.Utils.NavigateBack(NavigationService, 1);
        }
    }
}
