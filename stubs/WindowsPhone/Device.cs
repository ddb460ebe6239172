// The host's side of the phone stand-in: the device settings the platform members read (folders, network, battery,
// share tokens, message box answers, media durations, host mapping), what they record, and the user's actions.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Net.NetworkInformation;
using Microsoft.Phone.Shell;
using Nokia.Analytics;

namespace WindowsPhone
{
    public static class Device
    {
        static readonly Dictionary<string, Uri> hosts = new Dictionary<string, Uri>(StringComparer.OrdinalIgnoreCase);
        static bool roaming;

        /// <summary>The folder behind KnownFolders.SavedPictures (its subfolders are listed).</summary>
        public static string SavedPicturesFolder { get; set; }
        /// <summary>The folder behind KnownFolders.PicturesLibrary (its subfolders are listed).</summary>
        public static string PicturesLibraryFolder { get; set; }
        public static NetworkInterfaceType NetworkType { get; set; } = NetworkInterfaceType.Wireless80211;
        public static int BatteryPercent { get; set; } = 100;
        /// <summary>Share tokens of the Photos hub: token to file path.</summary>
        public static IDictionary<string, string> ShareTokens { get; } = new Dictionary<string, string>();
        /// <summary>The answers MessageBox.Show gives in turn (OK once empty).</summary>
        public static Queue<MessageBoxResult> MessageBoxAnswers { get; } = new Queue<MessageBoxResult>();
        /// <summary>Each message box shown, as { caption, text }.</summary>
        public static List<string[]> MessageBoxesShown { get; } = new List<string[]>();
        /// <summary>Each launcher task whose Show() ran.</summary>
        public static List<object> LaunchedTasks { get; } = new List<object>();
        /// <summary>The NaturalDuration a MediaElement reports for a file path.</summary>
        public static Func<string, TimeSpan> MediaDuration { get; set; } = path => TimeSpan.Zero;

        /// <summary>Switches the network: InterfaceDisconnected for the old interface, then InterfaceConnected for the new one
        /// (CharacteristicUpdate alone when only roaming changes).</summary>
        public static void ChangeNetwork(NetworkInterfaceType type, bool roaming = false)
        {
            NetworkInterfaceType old = NetworkType;
            bool wasRoaming = Device.roaming;
            NetworkType = type;
            Device.roaming = roaming;
            if (old == type && type != NetworkInterfaceType.None)
            {
                if (wasRoaming != roaming) DeviceNetworkInformation.Raise(NetworkNotificationType.CharacteristicUpdate, type, roaming);
                return;
            }
            if (old != NetworkInterfaceType.None) DeviceNetworkInformation.Raise(NetworkNotificationType.InterfaceDisconnected, old, wasRoaming);
            if (type != NetworkInterfaceType.None) DeviceNetworkInformation.Raise(NetworkNotificationType.InterfaceConnected, type, roaming);
        }

        /// <summary>Sends http(s)://host/... (HttpWebRequest through WebRequest.Create, and the WebBrowser) to target + the same path and query.</summary>
        public static void MapHost(string host, Uri target)
        {
            lock (hosts) hosts[host] = target;
            WebRequest.RegisterPrefix("http://" + host + "/", MappedRequests.Instance);
            WebRequest.RegisterPrefix("https://" + host + "/", MappedRequests.Instance);
        }

        internal static Uri Map(Uri uri)
        {
            lock (hosts)
            {
                return hosts.TryGetValue(uri.Host, out Uri t) ? new Uri(t.GetLeftPart(UriPartial.Authority) + t.AbsolutePath.TrimEnd('/') + uri.PathAndQuery) : uri;
            }
        }

        /// <summary>Starts the app: Launching on its PhoneApplicationService, its frame to the start page, the dispatcher until idle.</summary>
        public static void Launch(Application app, Uri startPage)
        {
            PhoneApplicationFrame frame = PhoneApplicationFrame.Last ?? throw new InvalidOperationException("The app created no PhoneApplicationFrame.");
            Dispatcher.Main.OnUIThread(() =>
            {
                foreach (PhoneApplicationService s in app.ApplicationLifetimeObjects.OfType<PhoneApplicationService>()) s.RaiseLaunching();
                return frame.Navigate(startPage);
            });
            Dispatcher.Main.RunUntilIdle();
        }

        /// <summary>Raises Tap on the element and its parents (selecting the item in a ListBox on the way) until handled.</summary>
        public static void Tap(UIElement element) => Dispatcher.Main.OnUIThread(() =>
        {
            var e = new GestureEventArgs { OriginalSource = element };
            UIElement previous = null;
            for (UIElement current = element; current != null && !e.Handled; previous = current, current = (current as FrameworkElement)?.Parent as UIElement)
            {
                if (current is ListBox list && previous != null && list.Items.Contains(previous)) list.SelectedItem = previous;
                current.RaiseTap(e);
            }
            return true;
        });

        /// <summary>Clicks a Button, toolkit MenuItem, ApplicationBarIconButton or ApplicationBarMenuItem (not when disabled), or toggles a ToggleSwitch.</summary>
        public static void Click(object control) => Dispatcher.Main.OnUIThread(() =>
        {
            switch (control)
            {
                case Button b when b.IsEnabled: b.OnClick(); break;
                case MenuItem m when m.IsEnabled: m.OnClick(); break;
                case ApplicationBarMenuItem a when a.IsEnabled: a.OnClick(); break;
                case ToggleSwitch t when t.IsEnabled: t.IsChecked = t.IsChecked != true; break;
                case null: throw new ArgumentNullException(nameof(control));
            }
            return true;
        });

        /// <summary>Opens a context menu (raises Opened).</summary>
        public static void Open(ContextMenu menu) => Dispatcher.Main.OnUIThread(() => menu.IsOpen = true);

        /// <summary>Opens an application bar's menu (raises StateChanged with IsMenuVisible).</summary>
        public static void Open(IApplicationBar bar) => Dispatcher.Main.OnUIThread(() => { ((ApplicationBar)bar).OnStateChanged(true); return true; });

        /// <summary>The hardware Back key on the current page.</summary>
        public static void PressBack() => Dispatcher.Main.OnUIThread(() =>
        {
            (PhoneApplicationFrame.Last ?? throw new InvalidOperationException("No frame.")).PressBack();
            return true;
        });

        /// <summary>Defaults again, records cleared, host mappings, network subscribers and queued dispatcher work dropped.</summary>
        public static void Reset()
        {
            SavedPicturesFolder = PicturesLibraryFolder = null;
            NetworkType = NetworkInterfaceType.Wireless80211;
            roaming = false;
            BatteryPercent = 100;
            MediaDuration = path => TimeSpan.Zero;
            lock (ShareTokens) ShareTokens.Clear();
            lock (MessageBoxesShown) { MessageBoxAnswers.Clear(); MessageBoxesShown.Clear(); }
            lock (LaunchedTasks) LaunchedTasks.Clear();
            lock (AnalyticsHandleAsyncProxy.Logged) AnalyticsHandleAsyncProxy.Logged.Clear();
            lock (hosts) hosts.Clear();
            DeviceNetworkInformation.Reset();
            Dispatcher.Main.Reset();
        }

        sealed class MappedRequests : IWebRequestCreate
        {
            internal static readonly MappedRequests Instance = new MappedRequests();
            public WebRequest Create(Uri uri) => WebRequest.CreateHttp(Map(uri));
        }
    }
}
