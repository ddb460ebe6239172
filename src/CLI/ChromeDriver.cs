using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using OpenQA.Selenium;
using OpenQA.Selenium.Chrome;
using OpenQA.Selenium.Support.UI;

namespace CLI
{
    /// <summary>
    /// A GPM-Login browser profile driven by Selenium. browserConfig = "gpmlogin`api`profile id";
    /// with addressDebugger set it attaches to that browser instead.
    /// </summary>
    public class ChromeDriver : IDisposable
    {
        public string browserConfig = "";
        public string addressDebugger = "";
        private IWebDriver driver;
        private bool startedByApi;

        public bool isOpened
        {
            get { return driver != null; }
        }

        private string api
        {
            get { return browserConfig.Split('`')[1].TrimEnd('/'); }
        }

        private string profileId
        {
            get { return browserConfig.Split('`')[2]; }
        }

        public void OpenChrome()
        {
            try
            {
                string address = addressDebugger.Trim();
                string driverPath = "";
                if (address == "")
                {
                    using (var http = new HttpRequestNew())
                    {
                        string result = http.get(api + "/api/v3/profiles/start/" + profileId);
                        address = Regex.Match(result, "\"remote_debugging_address\":\\s*\"(.*?)\"").Groups[1].Value;
                        driverPath = Regex.Unescape(Regex.Match(result, "\"driver_path\":\\s*\"(.*?)\"").Groups[1].Value);
                    }
                    if (address == "")
                    {
                        return;
                    }
                    startedByApi = true;
                }
                ChromeDriverService service = driverPath == "" ? ChromeDriverService.CreateDefaultService()
                    : ChromeDriverService.CreateDefaultService(Path.GetDirectoryName(driverPath), Path.GetFileName(driverPath));
                service.HideCommandPromptWindow = true;
                driver = new OpenQA.Selenium.Chrome.ChromeDriver(service, new ChromeOptions { DebuggerAddress = address });
            }
            catch (Exception)
            {
                driver = null;
            }
        }

        /// <summary>Uploads a video through YouTube Studio's upload dialog and publishes it.</summary>
        public bool UploadYoutube(string title, string description, string tags, string file)
        {
            try
            {
                driver.Navigate().GoToUrl("https://www.youtube.com/upload");
                Find("input[type='file']", false).SendKeys(Path.GetFullPath(file));
                Type("#title-textarea #textbox", title);
                Type("#description-textarea #textbox", description);
                Click("tp-yt-paper-radio-button[name='VIDEO_MADE_FOR_KIDS_NOT_MFK']");
                Click("#toggle-button");
                Type("#tags-container #text-input", tags + ",");
                for (int i = 0; i < 3; i++)
                {
                    Click("#next-button");
                }
                Click("tp-yt-paper-radio-button[name='PUBLIC']");
                Find("#done-button:not([aria-disabled='true'])", true, 600).Click();
                Find("ytcp-video-share-dialog, ytcp-uploads-still-processing-dialog", true, 600);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>Posts text and an image from the channel's community post box.</summary>
        public bool PostComunityYoutube(string text, string image)
        {
            try
            {
                driver.Navigate().GoToUrl("https://www.youtube.com/profile");
                Find("#page-header, #channel-header");
                driver.Navigate().GoToUrl(driver.Url.Split('?')[0].TrimEnd('/') + "/community");
                Click("#commentbox #placeholder-area");
                Type("#commentbox #contenteditable-root", text);
                Click("#commentbox #image-button");
                Find("#commentbox input[type='file']", false).SendKeys(Path.GetFullPath(image));
                Find("#commentbox #submit-button:not([disabled])", true, 300).Click();
                new WebDriverWait(driver, TimeSpan.FromSeconds(120)).Until(d => Find("#commentbox #contenteditable-root").Text.Trim() == "");
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private IWebElement Find(string css, bool visible = true, int seconds = 60)
        {
            var wait = new WebDriverWait(driver, TimeSpan.FromSeconds(seconds));
            wait.IgnoreExceptionTypes(typeof(StaleElementReferenceException));
            return wait.Until(d => d.FindElements(By.CssSelector(css)).FirstOrDefault(e => !visible || e.Displayed && e.Enabled));
        }

        private void Click(string css)
        {
            Find(css).Click();
            Thread.Sleep(1000);
        }

        private void Type(string css, string text)
        {
            IWebElement element = Find(css);
            element.Click();
            element.SendKeys(Keys.Control + "a");
            element.SendKeys(text ?? "");
            Thread.Sleep(500);
        }

        /// <summary>Lets the browser go and closes the profile through GPM-Login when it was started here.</summary>
        public void Close()
        {
            try
            {
                driver?.Quit();
            }
            catch (Exception)
            {
            }
            driver = null;
            if (startedByApi)
            {
                startedByApi = false;
                using (var http = new HttpRequestNew())
                {
                    http.get(api + "/api/v3/profiles/close/" + profileId);
                }
            }
        }

        public void Dispose()
        {
            Close();
        }
    }
}
