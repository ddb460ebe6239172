// Stands in for the phone's own controls in Microsoft.Phone.Controls: LongListSelector and WebBrowser (phone SDK),
// and the Windows Phone toolkit's ToggleSwitch, ContextMenu, ContextMenuService, MenuItem and TiltEffect.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

#pragma warning disable CS0067 // events the platform declares but the stand-in never raises

namespace Microsoft.Phone.Controls
{
    public enum LongListSelectorLayoutMode { List, Grid }

    // Realizes every group header and item from its templates (no virtualization); RealizedItems holds them in order.
    public class LongListSelector : Control
    {
        IList itemsSource;
        DataTemplate itemTemplate, groupHeaderTemplate;
        bool grouping;

        /// <summary>
        /// Items are realized only when one of these properties is set, so later changes inside the
        /// collection are not shown, unlike the real control, which follows
        /// INotifyCollectionChanged.
        /// </summary>
        public IList ItemsSource { get => itemsSource; set { itemsSource = value; Realize(); } }
        public DataTemplate ItemTemplate { get => itemTemplate; set { itemTemplate = value; Realize(); } }
        public DataTemplate GroupHeaderTemplate { get => groupHeaderTemplate; set { groupHeaderTemplate = value; Realize(); } }
        public bool IsGroupingEnabled { get => grouping; set { grouping = value; Realize(); } }
        public LongListSelectorLayoutMode LayoutMode { get; set; }
        public List<FrameworkElement> RealizedItems { get; } = new List<FrameworkElement>();
        internal override IEnumerable<UIElement> Kids => RealizedItems;

        /// <summary>
        /// Only checks that the item is in the list and scrolls nothing, while the real control
        /// brings the item into view.
        /// </summary>
        public void ScrollTo(object item)
        {
            if (item == null || itemsSource == null || !itemsSource.Contains(item) && !(grouping && itemsSource.OfType<IList>().Any(g => g.Contains(item))))
                throw new ArgumentException("The item is not in the list.", nameof(item));
        }

        void Realize()
        {
            RealizedItems.ForEach(Orphan);
            RealizedItems.Clear();
            if (itemsSource == null) return;
            foreach (object entry in itemsSource)
            {
                if (!grouping)
                {
                    Add(itemTemplate, entry);
                    continue;
                }
                Add(groupHeaderTemplate, entry);
                foreach (object item in (IEnumerable)entry) Add(itemTemplate, item);
            }
        }

        void Add(DataTemplate template, object data)
        {
            FrameworkElement element = template?.LoadContent() as FrameworkElement ?? new TextBlock { Text = data?.ToString() };
            element.DataContext = data;
            RealizedItems.Add(element);
            Adopt(this, element);
        }
    }

    // Fetches pages over HTTP through the host's host mapping, following redirects; keeps the final URL and the page text.
    public class WebBrowser : Control
    {
        static CookieContainer cookies = new CookieContainer();
        Uri source;
        string content = "";
        int navigation;

        /// <summary>
        /// Stored only: no script ever runs, and SaveToString gives the raw response text, unlike
        /// the real browser, which runs scripts when this is true.
        /// </summary>
        public bool IsScriptEnabled { get; set; }
        public Uri Source { get => source; set => Navigate(value); }
        public event LoadCompletedEventHandler LoadCompleted;
        public event EventHandler<NavigationFailedEventArgs> NavigationFailed;

        public string SaveToString() => content;
        public Task ClearCookiesAsync() { cookies = new CookieContainer(); return Task.CompletedTask; }
        public Task ClearInternetCacheAsync() => Task.CompletedTask;
        public void Navigate(Uri uri) => Navigate(uri, null, null);

        public void Navigate(Uri uri, byte[] postData, string additionalHeaders)
        {
            int id = ++navigation;
            Task.Run(async () =>
            {
                string text;
                try
                {
                    using (var client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, CookieContainer = cookies }))
                    {
                        for (int hops = 0; ; hops++)
                        {
                            var request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, WindowsPhone.Device.Map(uri));
                            if (postData != null) request.Content = new ByteArrayContent(postData);
                            foreach (string line in (additionalHeaders ?? "").Split('\r', '\n').Where(l => l.Contains(':')))
                            {
                                string name = line.Substring(0, line.IndexOf(':')).Trim(), value = line.Substring(line.IndexOf(':') + 1).Trim();
                                if (!request.Headers.TryAddWithoutValidation(name, value)) request.Content?.Headers.TryAddWithoutValidation(name, value);
                            }
                            HttpResponseMessage response = await client.SendAsync(request);
                            if ((int)response.StatusCode >= 300 && (int)response.StatusCode < 400 && response.Headers.Location != null && hops < 10)
                            {
                                uri = new Uri(uri, response.Headers.Location);
                                postData = null;
                                additionalHeaders = null;
                                continue;
                            }
                            text = await response.Content.ReadAsStringAsync();
                            if (!response.IsSuccessStatusCode) throw new WebException(uri + ": " + (int)response.StatusCode);
                            break;
                        }
                    }
                }
                catch (Exception e)
                {
                    Dispatcher.BeginInvoke(() => { if (id == navigation) NavigationFailed?.Invoke(this, new NavigationFailedEventArgs(uri, e)); });
                    return;
                }
                Dispatcher.BeginInvoke(() =>
                {
                    if (id != navigation) return;
                    source = uri;
                    content = text;
                    LoadCompleted?.Invoke(this, new NavigationEventArgs(uri, null, NavigationMode.New));
                });
            });
        }
    }

    public delegate void LoadCompletedEventHandler(object sender, NavigationEventArgs e);

    public class ToggleSwitch : ContentControl
    {
        bool? isChecked = false;
        public event EventHandler<RoutedEventArgs> Checked;
        public event EventHandler<RoutedEventArgs> Unchecked;

        public bool? IsChecked
        {
            get => isChecked;
            set
            {
                if (isChecked == value) return;
                // A null value raises Unchecked here, while the toolkit's ToggleSwitch raises
                // Indeterminate for it.
                isChecked = value;
                (value == true ? Checked : Unchecked)?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
            }
        }
    }

    public class ContextMenu : ItemsControl
    {
        bool open;
        public event RoutedEventHandler Opened;
        public event RoutedEventHandler Closed;

        public bool IsOpen
        {
            get => open;
            set
            {
                if (open == value) return;
                open = value;
                (value ? Opened : Closed)?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
            }
        }
    }

    public class MenuItem : ItemsControl
    {
        public object Header { get; set; }
        public event RoutedEventHandler Click;

        // A click runs the item's handler and closes its menu.
        internal void OnClick()
        {
            Click?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
            if (Parent is ContextMenu menu) menu.IsOpen = false;
        }
    }

    public static class ContextMenuService
    {
        public static readonly DependencyProperty ContextMenuProperty = DependencyProperty.RegisterAttached("ContextMenu", typeof(ContextMenu), typeof(ContextMenuService), null);
        public static ContextMenu GetContextMenu(DependencyObject element) => (ContextMenu)element.GetValue(ContextMenuProperty);

        public static void SetContextMenu(DependencyObject element, ContextMenu value)
        {
            element.SetValue(ContextMenuProperty, value);
            FrameworkElement.Adopt(element, value);
        }
    }

    public static class TiltEffect
    {
        public static readonly DependencyProperty IsTiltEnabledProperty = DependencyProperty.RegisterAttached("IsTiltEnabled", typeof(bool), typeof(TiltEffect), null);
        public static bool GetIsTiltEnabled(DependencyObject source) => (bool)source.GetValue(IsTiltEnabledProperty);
        public static void SetIsTiltEnabled(DependencyObject source, bool value) => source.SetValue(IsTiltEnabledProperty, value);
    }
}
