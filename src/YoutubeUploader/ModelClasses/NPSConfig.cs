using Microsoft.Phone.Tasks;

namespace YoutubeUploader.ModelClasses
{
    /// <summary>
    /// The feedback menu item's action: opens the store's review page for the app.
    /// </summary>
    public class NPSConfig
    {
        private static NPSConfig _instance;

        public static NPSConfig Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new NPSConfig();
                }
                return _instance;
            }
        }

        public void NPSLaunchClickAction()
        {
            MarketplaceReviewTask marketplaceReviewTask = new MarketplaceReviewTask();
            marketplaceReviewTask.Show();
        }
    }
}
