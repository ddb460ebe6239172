// Stands in for Microsoft.Phone.Shell: the page's application bar, the system tray and its progress indicator,
// and PhoneApplicationService with the app's lifetime events.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Markup;
using Microsoft.Phone.Controls;

#pragma warning disable CS0067 // events the platform declares but the stand-in never raises

namespace Microsoft.Phone.Shell
{
    public enum ApplicationBarMode { Default, Minimized }
    public enum IdleDetectionMode { Enabled, Disabled }

    public interface IApplicationBar
    {
        bool IsVisible { get; set; }
        bool IsMenuEnabled { get; set; }
        ApplicationBarMode Mode { get; set; }
        IList Buttons { get; }
        IList MenuItems { get; }
        event EventHandler<ApplicationBarStateChangedEventArgs> StateChanged;
    }

    public class ApplicationBarStateChangedEventArgs : EventArgs
    {
        public ApplicationBarStateChangedEventArgs(bool isMenuVisible) { IsMenuVisible = isMenuVisible; }
        public bool IsMenuVisible { get; }
    }

    [ContentProperty("Buttons")]
    public class ApplicationBar : IApplicationBar
    {
        public bool IsVisible { get; set; } = true;
        public bool IsMenuEnabled { get; set; } = true;
        public ApplicationBarMode Mode { get; set; }
        /// <summary>
        /// Any number of buttons is accepted here, while the real bar holds at most four and throws
        /// on a fifth.
        /// </summary>
        public IList Buttons { get; } = new List<object>();
        public IList MenuItems { get; } = new List<object>();
        public event EventHandler<ApplicationBarStateChangedEventArgs> StateChanged;

        internal void OnStateChanged(bool isMenuVisible) => StateChanged?.Invoke(this, new ApplicationBarStateChangedEventArgs(isMenuVisible));
    }

    public class ApplicationBarMenuItem
    {
        public string Text { get; set; }
        public bool IsEnabled { get; set; } = true;
        public event EventHandler Click;
        internal void OnClick() => Click?.Invoke(this, EventArgs.Empty);
    }

    public class ApplicationBarIconButton : ApplicationBarMenuItem
    {
        public Uri IconUri { get; set; }
    }

    public class ProgressIndicator : DependencyObject
    {
        /// <summary>
        /// Plain properties here, so bindings to them get no change notices, while the real
        /// ProgressIndicator backs them with dependency properties.
        /// </summary>
        public bool IsVisible { get; set; }
        public bool IsIndeterminate { get; set; }
        public string Text { get; set; }
    }

    // Attached to pages; the static properties act on the page the frame shows.
    public static class SystemTray
    {
        public static readonly DependencyProperty IsVisibleProperty = DependencyProperty.RegisterAttached("IsVisible", typeof(bool), typeof(SystemTray), new PropertyMetadata(true));
        public static readonly DependencyProperty ProgressIndicatorProperty = DependencyProperty.RegisterAttached("ProgressIndicator", typeof(ProgressIndicator), typeof(SystemTray), null);

        static DependencyObject Page => PhoneApplicationFrame.Last?.Content as DependencyObject ?? throw new InvalidOperationException("No page is shown.");
        public static bool GetIsVisible(DependencyObject element) => (bool)element.GetValue(IsVisibleProperty);
        public static void SetIsVisible(DependencyObject element, bool isVisible) => element.SetValue(IsVisibleProperty, isVisible);
        public static ProgressIndicator GetProgressIndicator(DependencyObject element) => (ProgressIndicator)element.GetValue(ProgressIndicatorProperty);
        public static void SetProgressIndicator(DependencyObject element, ProgressIndicator value) => element.SetValue(ProgressIndicatorProperty, value);

        public static bool IsVisible
        {
            get => GetIsVisible(Page);
            set => SetIsVisible(Page, value);
        }

        public static ProgressIndicator ProgressIndicator
        {
            get => GetProgressIndicator(Page);
            set => SetProgressIndicator(Page, value);
        }
    }

    public class LaunchingEventArgs : EventArgs { }

    public class PhoneApplicationService
    {
        public PhoneApplicationService() { Current = this; }
        public static PhoneApplicationService Current { get; private set; }
        public IdleDetectionMode UserIdleDetectionMode { get; set; }
        public IdleDetectionMode ApplicationIdleDetectionMode { get; set; }
        public event EventHandler<LaunchingEventArgs> Launching;

        internal void RaiseLaunching() => Launching?.Invoke(this, new LaunchingEventArgs());
    }
}
