// Stands in for page navigation on Windows Phone: System.Windows.Navigation (NavigationService, NavigationContext,
// event args, JournalEntry, UriMapperBase) and Microsoft.Phone.Controls' PhoneApplicationFrame and PhoneApplicationPage.
// Navigations run through the dispatcher; pages in the back stack are kept and shown again on GoBack.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Shell;

namespace System.Windows.Navigation
{
    public enum NavigationMode { New, Back, Forward, Refresh, Reset }

    public delegate void NavigatedEventHandler(object sender, NavigationEventArgs e);
    public delegate void NavigationFailedEventHandler(object sender, NavigationFailedEventArgs e);

    public class NavigationEventArgs : EventArgs
    {
        internal NavigationEventArgs(Uri uri, object content, NavigationMode mode) { Uri = uri; Content = content; NavigationMode = mode; }
        public Uri Uri { get; }
        public object Content { get; }
        public NavigationMode NavigationMode { get; }
    }

    public class NavigatingCancelEventArgs : CancelEventArgs
    {
        internal NavigatingCancelEventArgs(Uri uri, NavigationMode mode) { Uri = uri; NavigationMode = mode; }
        public Uri Uri { get; }
        public NavigationMode NavigationMode { get; }
    }

    public class NavigationFailedEventArgs : EventArgs
    {
        internal NavigationFailedEventArgs(Uri uri, Exception e) { Uri = uri; Exception = e; }
        public Uri Uri { get; }
        public Exception Exception { get; }
        public bool Handled { get; set; }
    }

    public sealed class JournalEntry : DependencyObject
    {
        internal JournalEntry(Uri source) { Source = source; }
        public Uri Source { get; }
    }

    public abstract class UriMapperBase : DependencyObject
    {
        public abstract Uri MapUri(Uri uri);
    }

    public sealed class NavigationContext
    {
        // The query of the page's URI, split at '&' and '=' and unescaped.
        internal NavigationContext(Uri uri)
        {
            string s = uri.OriginalString;
            int q = s.IndexOf('?');
            if (q < 0) return;
            foreach (string part in s.Substring(q + 1).Split('&').Where(p => p.Length > 0))
            {
                int eq = part.IndexOf('=');
                string key = Uri.UnescapeDataString(eq < 0 ? part : part.Substring(0, eq));
                QueryString[key] = eq < 0 ? "" : Uri.UnescapeDataString(part.Substring(eq + 1));
            }
        }

        public IDictionary<string, string> QueryString { get; } = new Dictionary<string, string>();
    }

    public sealed class NavigationService
    {
        readonly Microsoft.Phone.Controls.PhoneApplicationFrame frame;
        internal NavigationService(Microsoft.Phone.Controls.PhoneApplicationFrame f) { frame = f; }
        public bool Navigate(Uri source) => frame.Navigate(source);
        public void GoBack() => frame.GoBack();
        public bool CanGoBack => frame.CanGoBack;
        public IEnumerable<JournalEntry> BackStack => frame.BackStack;
        public JournalEntry RemoveBackEntry() => frame.RemoveBackEntry();
    }
}

namespace Microsoft.Phone.Controls
{
    public enum SupportedPageOrientation { Portrait = 1, Landscape = 2, PortraitOrLandscape = 3 }
    public enum PageOrientation { None = 0, Portrait = 1, Landscape = 2, PortraitUp = 5, PortraitDown = 9, LandscapeLeft = 18, LandscapeRight = 34 }

    public class PhoneApplicationFrame : ContentControl
    {
        internal static PhoneApplicationFrame Last;
        readonly List<KeyValuePair<JournalEntry, PhoneApplicationPage>> back = new List<KeyValuePair<JournalEntry, PhoneApplicationPage>>();

        public PhoneApplicationFrame()
        {
            Last = this;
            NavigationService = new NavigationService(this);
        }

        internal NavigationService NavigationService { get; }
        public UriMapperBase UriMapper { get; set; }
        public Uri CurrentSource { get; private set; }
        public bool CanGoBack => back.Count > 0;
        public IEnumerable<JournalEntry> BackStack => back.Select(e => e.Key).Reverse().ToList();
        public event NavigatedEventHandler Navigated;
        public event NavigationFailedEventHandler NavigationFailed;

        public bool Navigate(Uri source)
        {
            Dispatcher.BeginInvoke(() => Go(source, NavigationMode.New));
            return true;
        }

        public void GoBack()
        {
            if (!CanGoBack) throw new InvalidOperationException("No entries in the back stack.");
            Dispatcher.BeginInvoke(() => Go(null, NavigationMode.Back));
        }

        public JournalEntry RemoveBackEntry()
        {
            if (back.Count == 0) return null;
            JournalEntry e = back[back.Count - 1].Key;
            back.RemoveAt(back.Count - 1);
            return e;
        }

        void Go(Uri uri, NavigationMode mode)
        {
            if (mode == NavigationMode.Back && back.Count == 0) return;
            PhoneApplicationPage current = Content as PhoneApplicationPage;
            Uri target = mode == NavigationMode.Back ? back[back.Count - 1].Key.Source : uri;
            if (current != null)
            {
                var leaving = new NavigatingCancelEventArgs(target, mode);
                current.OnNavigatingFrom(leaving);
                if (leaving.Cancel) return;
            }

            PhoneApplicationPage page;
            if (mode == NavigationMode.Back)
            {
                page = back[back.Count - 1].Value;
                back.RemoveAt(back.Count - 1);
            }
            else
            {
                Uri mapped = UriMapper != null ? UriMapper.MapUri(target) : target;
                try
                {
                    page = (PhoneApplicationPage)Activator.CreateInstance(XamlLoader.PageType(mapped));
                }
                catch (Exception e)
                {
                    Exception error = e is TargetInvocationException t ? t.InnerException : e;
                    var failed = new NavigationFailedEventArgs(target, error);
                    NavigationFailed?.Invoke(this, failed);
                    if (failed.Handled) return;
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
                    return;
                }
                page.NavigationContext = new NavigationContext(mapped);
                page.Frame = this;
            }

            var args = new NavigationEventArgs(target, page, mode);
            if (current != null)
            {
                current.OnNavigatedFrom(args);
                if (mode == NavigationMode.New) back.Add(new KeyValuePair<JournalEntry, PhoneApplicationPage>(new JournalEntry(CurrentSource), current));
            }
            CurrentSource = target;
            Content = page;
            Navigated?.Invoke(this, args);
            page.OnNavigatedTo(args);
            page.RaiseLoaded();
        }

        // The hardware Back key: the page may cancel it; otherwise the frame goes back.
        internal void PressBack()
        {
            var e = new CancelEventArgs();
            (Content as PhoneApplicationPage)?.OnBackKeyPress(e);
            if (e.Cancel) return;
            // When the back stack is empty the Back key does nothing here, whereas on the phone an
            // uncancelled Back press on the first page closes the app.
            if (CanGoBack) GoBack();
        }
    }

    public class PhoneApplicationPage : UserControl
    {
        internal PhoneApplicationFrame Frame;
        public NavigationService NavigationService => Frame?.NavigationService;
        public NavigationContext NavigationContext { get; internal set; }
        public IApplicationBar ApplicationBar { get; set; }
        public SupportedPageOrientation SupportedOrientations { get; set; } = SupportedPageOrientation.Portrait;
        public PageOrientation Orientation { get; set; } = PageOrientation.Portrait;

        protected internal virtual void OnNavigatedTo(NavigationEventArgs e) { }
        protected internal virtual void OnNavigatedFrom(NavigationEventArgs e) { }
        protected internal virtual void OnNavigatingFrom(NavigatingCancelEventArgs e) { }
        protected internal virtual void OnBackKeyPress(CancelEventArgs e) { }
    }
}
