using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Runtime.CompilerServices;

using Microsoft.Phone.Controls;
using YoutubeUploader.Utils;
using Microsoft.Phone.Tasks;
using YoutubeUploader.Resources;


namespace YoutubeUploader
{
    public partial class About : PhoneApplicationPage
    {

        //Summary
        //      Based on the standard About.xaml sample that ships with the Windows Phone 8 SDK.
        //      Features localized strings and application version text that is set through a property.
        public About()
        {
            //Set property for version text
            LicenseProperties licenseProperties = new LicenseProperties();

            //initialize UI
            InitializeComponent();
            // The page binds to the version text through this object, so the binding sees the
            // formatted string.
            this.DataContext = licenseProperties;
                        
        }

        /// <summary>
        /// Derives from UserControl so it can hold a DependencyProperty and be used as a binding
        /// source.
        /// </summary>
        public class LicenseProperties : UserControl
        {

            //Properties
            public static readonly DependencyProperty AboutVersionTextProperty =
                   DependencyProperty.Register("AboutVersionText", typeof(string), typeof(LicenseProperties), new PropertyMetadata(null));

            public string AboutVersionText
            {
                get { return (string)GetValue(AboutVersionTextProperty); }
                set { SetValue(AboutVersionTextProperty, value); }
            }

            public LicenseProperties()
            {
                // Fills the resource format string's placeholder with the app version once, at
                // construction.
                AboutVersionText = string.Format(AppResources.NLYouTubeUploadAboutVersionTextblockText, Utils.Utils.version);
            }
            
        }
    }
}
