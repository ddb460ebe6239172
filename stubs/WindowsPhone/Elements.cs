// Stands in for Silverlight for Windows Phone's element tree (UIElement, FrameworkElement, System.Windows.Controls,
// System.Windows.Input): values kept, parents tracked, bindings refreshed, events raised; nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

#pragma warning disable CS0067 // events the platform declares but the stand-in never raises

namespace System.Windows.Input
{
    public class GestureEventArgs : RoutedEventArgs
    {
        public bool Handled { get; set; }
    }

    public sealed class ManipulationStartedEventArgs : RoutedEventArgs
    {
        public bool Handled { get; set; }
    }

    public sealed class ManipulationCompletedEventArgs : RoutedEventArgs
    {
        public bool Handled { get; set; }
    }
}

namespace System.Windows
{
    public class UIElement : DependencyObject
    {
        public Visibility Visibility { get; set; }
        public double Opacity { get; set; } = 1;
        public bool IsHitTestVisible { get; set; } = true;
        public Transform RenderTransform { get; set; }
        public Point RenderTransformOrigin { get; set; }
        public event EventHandler<GestureEventArgs> Tap;
        public event EventHandler<ManipulationStartedEventArgs> ManipulationStarted;
        public event EventHandler<ManipulationCompletedEventArgs> ManipulationCompleted;

        internal void RaiseTap(GestureEventArgs e) => Tap?.Invoke(this, e);
        internal virtual IEnumerable<UIElement> Kids => Enumerable.Empty<UIElement>();
    }

    public class FrameworkElement : UIElement
    {
        object dataContext;
        Style style;
        ResourceDictionary resources;
        List<Action> bindings;
        internal bool HasDataContext;
        internal Dictionary<string, object> Names;

        public string Name { get; set; }
        public object Tag { get; set; }
        public DependencyObject Parent { get; internal set; }
        public double Width { get; set; } = double.NaN;
        public double Height { get; set; } = double.NaN;
        public double MinWidth { get; set; }
        public double MinHeight { get; set; }
        public double MaxWidth { get; set; } = double.PositiveInfinity;
        public double MaxHeight { get; set; } = double.PositiveInfinity;
        /// <summary>
        /// Here this is simply the set Width while visible and 0 otherwise, with no layout pass; on
        /// the platform it is the size from the last layout, so an element with no Width that
        /// stretches inside its parent still has a width there.
        /// </summary>
        public double ActualWidth => Visibility == Visibility.Visible && !double.IsNaN(Width) ? Width : 0;
        public double ActualHeight => Visibility == Visibility.Visible && !double.IsNaN(Height) ? Height : 0;
        public Thickness Margin { get; set; }
        public HorizontalAlignment HorizontalAlignment { get; set; } = HorizontalAlignment.Stretch;
        public VerticalAlignment VerticalAlignment { get; set; } = VerticalAlignment.Stretch;
        public event RoutedEventHandler Loaded;

        // Inherited from the parent unless set here; setting it refreshes the bindings below.
        public object DataContext
        {
            get => HasDataContext ? dataContext : (Parent as FrameworkElement)?.DataContext;
            set { dataContext = value; HasDataContext = true; RefreshBindings(); }
        }

        public Style Style
        {
            get => style;
            set { style = value; value?.Apply(this); }
        }

        public ResourceDictionary Resources
        {
            get => resources ??= new ResourceDictionary();
            set => resources = value;
        }

        internal ResourceDictionary LocalResources => resources;

        // Looks the name up in the name scope this element belongs to (its page, user control or template).
        public object FindName(string name)
        {
            for (FrameworkElement e = this; e != null; e = e.Parent as FrameworkElement)
            {
                if (e.Names != null) return e.Names.TryGetValue(name, out object v) ? v : null;
            }
            return null;
        }

        internal void AddBinding(Action update)
        {
            (bindings ??= new List<Action>()).Add(update);
            update();
        }

        internal void RefreshBindings()
        {
            bindings?.ForEach(b => b());
            foreach (FrameworkElement k in Kids.OfType<FrameworkElement>().ToList())
            {
                if (!k.HasDataContext) k.RefreshBindings();
            }
        }

        internal void RaiseLoaded()
        {
            Loaded?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
            foreach (FrameworkElement k in Kids.OfType<FrameworkElement>().ToList()) k.RaiseLoaded();
        }

        internal static void Adopt(DependencyObject parent, object child)
        {
            if (parent != null && child is FrameworkElement f)
            {
                f.Parent = parent;
                f.RefreshBindings();
            }
        }

        internal static void Orphan(object child)
        {
            if (child is FrameworkElement f) f.Parent = null;
        }
    }

    // Keeps the parent of each element added, so data contexts inherit and taps bubble.
    public class PresentationFrameworkCollection<T> : Collection<T>
    {
        internal DependencyObject Owner;

        /// <summary>
        /// An element that already has a parent is taken without complaint and its Parent is simply
        /// overwritten; the platform throws InvalidOperationException when an element that is
        /// already the child of another is added.
        /// </summary>
        protected override void InsertItem(int index, T item) { base.InsertItem(index, item); FrameworkElement.Adopt(Owner, item); }
        protected override void SetItem(int index, T item) { FrameworkElement.Orphan(this[index]); base.SetItem(index, item); FrameworkElement.Adopt(Owner, item); }
        protected override void RemoveItem(int index) { FrameworkElement.Orphan(this[index]); base.RemoveItem(index); }
        protected override void ClearItems() { foreach (T item in this) FrameworkElement.Orphan(item); base.ClearItems(); }
    }
}

namespace System.Windows.Controls
{
    public enum Orientation { Vertical, Horizontal }
    public enum ScrollBarVisibility { Disabled, Auto, Hidden, Visible }
    public enum MediaElementState { Closed, Opening, Playing, Paused }

    public sealed class UIElementCollection : PresentationFrameworkCollection<UIElement> { }
    public sealed class ItemCollection : PresentationFrameworkCollection<object> { }
    public sealed class RowDefinitionCollection : PresentationFrameworkCollection<RowDefinition> { }
    public sealed class ColumnDefinitionCollection : PresentationFrameworkCollection<ColumnDefinition> { }

    public sealed class RowDefinition : DependencyObject
    {
        public GridLength Height { get; set; } = new GridLength(1, GridUnitType.Star);
    }

    public sealed class ColumnDefinition : DependencyObject
    {
        public GridLength Width { get; set; } = new GridLength(1, GridUnitType.Star);
    }

    [ContentProperty("Children")]
    public abstract class Panel : FrameworkElement
    {
        protected Panel() { Children = new UIElementCollection { Owner = this }; }
        public UIElementCollection Children { get; }
        public Brush Background { get; set; }
        internal override IEnumerable<UIElement> Kids => Children;
    }

    public class Grid : Panel
    {
        public static readonly DependencyProperty RowProperty = DependencyProperty.RegisterAttached("Row", typeof(int), typeof(Grid), null);
        public static readonly DependencyProperty ColumnProperty = DependencyProperty.RegisterAttached("Column", typeof(int), typeof(Grid), null);
        public static readonly DependencyProperty RowSpanProperty = DependencyProperty.RegisterAttached("RowSpan", typeof(int), typeof(Grid), new PropertyMetadata(1));
        public static readonly DependencyProperty ColumnSpanProperty = DependencyProperty.RegisterAttached("ColumnSpan", typeof(int), typeof(Grid), new PropertyMetadata(1));

        public RowDefinitionCollection RowDefinitions { get; } = new RowDefinitionCollection();
        public ColumnDefinitionCollection ColumnDefinitions { get; } = new ColumnDefinitionCollection();

        public static void SetRow(FrameworkElement element, int value) => element.SetValue(RowProperty, value);
        public static void SetColumn(FrameworkElement element, int value) => element.SetValue(ColumnProperty, value);
        public static void SetRowSpan(FrameworkElement element, int value) => element.SetValue(RowSpanProperty, value);
        public static void SetColumnSpan(FrameworkElement element, int value) => element.SetValue(ColumnSpanProperty, value);
    }

    public class StackPanel : Panel
    {
        public Orientation Orientation { get; set; }
    }

    [ContentProperty("Child")]
    public class Border : FrameworkElement
    {
        UIElement child;
        public UIElement Child
        {
            get => child;
            // As with the collections, a value that already sits under another parent is
            // re-parented here without the exception the platform raises.
            set { Orphan(child); child = value; Adopt(this, value); }
        }
        public Brush Background { get; set; }
        public Brush BorderBrush { get; set; }
        public Thickness BorderThickness { get; set; }
        internal override IEnumerable<UIElement> Kids => child == null ? base.Kids : new[] { child };
    }

    public class Control : FrameworkElement
    {
        public double FontSize { get; set; } = 20;
        public FontFamily FontFamily { get; set; }
        public FontWeight FontWeight { get; set; }
        public Brush Foreground { get; set; }
        public Brush Background { get; set; }
        public bool IsEnabled { get; set; } = true;
    }

    [ContentProperty("Content")]
    public class ContentControl : Control
    {
        object content;
        public object Content
        {
            get => content;
            set { Orphan(content); content = value; Adopt(this, value); }
        }
        internal override IEnumerable<UIElement> Kids => content is UIElement e ? new[] { e } : base.Kids;
    }

    [ContentProperty("Content")]
    public class UserControl : Control
    {
        UIElement content;
        public UIElement Content
        {
            get => content;
            set { Orphan(content); content = value; Adopt(this, value); }
        }
        internal override IEnumerable<UIElement> Kids => content == null ? base.Kids : new[] { content };
    }

    public class Button : ContentControl
    {
        public event RoutedEventHandler Click;
        internal void OnClick() => Click?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
    }

    [ContentProperty("Text")]
    public sealed class TextBlock : FrameworkElement
    {
        public string Text { get; set; } = "";
        public double FontSize { get; set; } = 20;
        public FontFamily FontFamily { get; set; }
        public FontWeight FontWeight { get; set; }
        public Brush Foreground { get; set; }
        public TextWrapping TextWrapping { get; set; } = TextWrapping.NoWrap;
    }

    public class TextBox : Control
    {
        public string Text { get; set; } = "";
        public TextWrapping TextWrapping { get; set; } = TextWrapping.NoWrap;
    }

    public sealed class Image : FrameworkElement
    {
        public ImageSource Source { get; set; }
        public Stretch Stretch { get; set; } = Stretch.Uniform;
    }

    // Opens the file its Source names (MediaOpened through the dispatcher, with the host's duration for it); plays nothing.
    public sealed class MediaElement : FrameworkElement
    {
        Uri source;
        public Uri Source
        {
            get => source;
            set
            {
                source = value;
                NaturalDuration = Duration.Automatic;
                CurrentState = value == null ? MediaElementState.Closed : MediaElementState.Opening;
                if (value == null) return;
                // Only a path that exists on disk opens: a relative or non-file URI is checked
                // with File.Exists as it stands, not looked up in the app package or fetched over
                // the network as the phone does.
                string path = value.IsAbsoluteUri && value.IsFile ? value.LocalPath : value.OriginalString;
                Dispatcher.BeginInvoke(() =>
                {
                    if (source != value) return;
                    if (File.Exists(path))
                    {
                        NaturalDuration = new Duration(WindowsPhone.Device.MediaDuration(path));
                        CurrentState = AutoPlay ? MediaElementState.Playing : MediaElementState.Paused;
                        MediaOpened?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
                    }
                    else
                    {
                        CurrentState = MediaElementState.Closed;
                        MediaFailed?.Invoke(this, new ExceptionRoutedEventArgs(new FileNotFoundException(path)));
                    }
                });
            }
        }

        public bool AutoPlay { get; set; } = true;
        public bool IsMuted { get; set; }
        public Stretch Stretch { get; set; } = Stretch.Uniform;
        public Duration NaturalDuration { get; private set; }
        public MediaElementState CurrentState { get; private set; }
        public event RoutedEventHandler MediaOpened;
        public event EventHandler<ExceptionRoutedEventArgs> MediaFailed;

        public void Pause() => CurrentState = MediaElementState.Paused;
    }

    public class ProgressBar : Control
    {
        double value;
        public double Minimum { get; set; }
        public double Maximum { get; set; } = 1;
        public double Value
        {
            get => value;
            // The value is clipped only when it is set; changing Minimum or Maximum afterwards
            // leaves it where it was, whereas the platform's RangeBase coerces Value again when
            // either bound changes.
            set => this.value = Math.Max(Minimum, Math.Min(Maximum, value));
        }
        public bool IsIndeterminate { get; set; }
    }

    public sealed class ScrollViewer : ContentControl
    {
        public static readonly DependencyProperty VerticalScrollBarVisibilityProperty = DependencyProperty.RegisterAttached("VerticalScrollBarVisibility", typeof(ScrollBarVisibility), typeof(ScrollViewer), new PropertyMetadata(ScrollBarVisibility.Visible));
    }

    [ContentProperty("Items")]
    public class ItemsControl : Control
    {
        public ItemsControl() { Items = new ItemCollection { Owner = this }; }
        public ItemCollection Items { get; }
        public DataTemplate ItemTemplate { get; set; }
        /// <summary>
        /// Only items that are themselves elements count as children; data items get no generated
        /// container and no copy of ItemTemplate, while the platform wraps each item in a container
        /// built for it.
        /// </summary>
        internal override IEnumerable<UIElement> Kids => Items.OfType<UIElement>();
    }

    public class ListBox : ItemsControl
    {
        /// <summary>
        /// Plain storage: setting it raises no selection event and selects nothing in Items, unlike
        /// the platform's ListBox.
        /// </summary>
        public object SelectedItem { get; set; }
    }
}
