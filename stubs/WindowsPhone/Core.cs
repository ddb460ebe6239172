// Stands in for Silverlight for Windows Phone's core (System.Windows): dependency properties, Application,
// Deployment, resources, styles, templates, MessageBox and the small value types.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml.Linq;

namespace System.Windows.Markup
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name) { Name = name; }
        public string Name { get; }
    }
}

namespace System.Windows
{
    public delegate void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e);
    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class DependencyObject
    {
        Dictionary<DependencyProperty, object> values;
        public Dispatcher Dispatcher => Dispatcher.Main;

        public object GetValue(DependencyProperty dp) => values != null && values.TryGetValue(dp, out object v) ? v : dp.DefaultValue;

        /// <summary>
        /// No thread check or type check is made here: Silverlight throws
        /// UnauthorizedAccessException for a call off the UI thread and rejects a value not of the
        /// property's type, while this stub stores any value from any thread.
        /// </summary>
        public void SetValue(DependencyProperty dp, object value)
        {
            object old = GetValue(dp);
            (values ??= new Dictionary<DependencyProperty, object>())[dp] = value;
            if (!Equals(old, value)) dp.Metadata?.PropertyChangedCallback?.Invoke(this, new DependencyPropertyChangedEventArgs(dp, old, value));
        }
    }

    public sealed class DependencyProperty
    {
        DependencyProperty(string name, Type type, Type owner, PropertyMetadata metadata)
        {
            Name = name; PropertyType = type; OwnerType = owner; Metadata = metadata;
        }

        internal string Name { get; }
        internal Type PropertyType { get; }
        internal Type OwnerType { get; }
        internal PropertyMetadata Metadata { get; }
        internal object DefaultValue => Metadata?.DefaultValue ?? (PropertyType.IsValueType ? Activator.CreateInstance(PropertyType) : null);

        public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata typeMetadata)
            => new DependencyProperty(name, propertyType, ownerType, typeMetadata);

        public static DependencyProperty RegisterAttached(string name, Type propertyType, Type ownerType, PropertyMetadata defaultMetadata)
            => new DependencyProperty(name, propertyType, ownerType, defaultMetadata);

        // The property a XAML Setter names: the registered one of the type, or a plain stand-in for a CLR property.
        internal static DependencyProperty Named(Type owner, string name)
        {
            FieldInfo f = owner?.GetField(name + "Property", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
            return f?.GetValue(null) as DependencyProperty ?? new DependencyProperty(name, owner?.GetProperty(name)?.PropertyType ?? typeof(object), owner, null);
        }
    }

    public class PropertyMetadata
    {
        public PropertyMetadata(object defaultValue) { DefaultValue = defaultValue; }
        public PropertyMetadata(object defaultValue, PropertyChangedCallback propertyChangedCallback) : this(defaultValue) { PropertyChangedCallback = propertyChangedCallback; }
        public object DefaultValue { get; }
        public PropertyChangedCallback PropertyChangedCallback { get; }
    }

    public class DependencyPropertyChangedEventArgs : EventArgs
    {
        internal DependencyPropertyChangedEventArgs(DependencyProperty p, object oldValue, object newValue) { Property = p; OldValue = oldValue; NewValue = newValue; }
        public DependencyProperty Property { get; }
        public object OldValue { get; }
        public object NewValue { get; }
    }

    public class RoutedEventArgs : EventArgs
    {
        public object OriginalSource { get; internal set; }
    }

    public class ExceptionRoutedEventArgs : RoutedEventArgs
    {
        internal ExceptionRoutedEventArgs(Exception e) { ErrorException = e; }
        public Exception ErrorException { get; }
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception ex, bool handled) { ExceptionObject = ex; Handled = handled; }
        public Exception ExceptionObject { get; set; }
        public bool Handled { get; set; }
    }

    public class Application
    {
        public Application()
        {
            Current = this;
            Resources = new ResourceDictionary { Fallback = Theme.Resources };
        }

        public static Application Current { get; private set; }
        public ResourceDictionary Resources { get; set; }
        public IList ApplicationLifetimeObjects { get; } = new List<object>();
        public UIElement RootVisual { get; set; }
        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        public static void LoadComponent(object component, Uri resourceLocator) => XamlLoader.LoadComponent(component, resourceLocator);

        internal void OnUnhandledException(ApplicationUnhandledExceptionEventArgs e) => UnhandledException?.Invoke(this, e);
    }

    public class Deployment : DependencyObject
    {
        public static Deployment Current { get; } = new Deployment();
    }

    public enum MessageBoxButton { OK = 0, OKCancel = 1 }
    public enum MessageBoxResult { None = 0, OK = 1, Cancel = 2, Yes = 6, No = 7 }

    public static class MessageBox
    {
            // Records what was shown and answers from the host's queue (OK when it is empty).
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            // The button argument is ignored, so a queued Cancel is returned even for
            // MessageBoxButton.OK, where the phone's dialog offers only OK; nothing is displayed
            // and the call never waits for a user.
            lock (WindowsPhone.Device.MessageBoxesShown)
            {
                WindowsPhone.Device.MessageBoxesShown.Add(new[] { caption, messageBoxText });
                return WindowsPhone.Device.MessageBoxAnswers.Count > 0 ? WindowsPhone.Device.MessageBoxAnswers.Dequeue() : MessageBoxResult.OK;
            }
        }
    }

    public enum Visibility { Visible = 0, Collapsed = 1 }
    public enum HorizontalAlignment { Left, Center, Right, Stretch }
    public enum VerticalAlignment { Top, Center, Bottom, Stretch }
    public enum TextWrapping { Wrap = 1, NoWrap = 2 }
    public enum GridUnitType { Auto, Pixel, Star }

    public struct Thickness
    {
        public Thickness(double uniformLength) : this(uniformLength, uniformLength, uniformLength, uniformLength) { }
        public Thickness(double left, double top, double right, double bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }
    }

    public struct GridLength
    {
        public GridLength(double pixels) : this(pixels, GridUnitType.Pixel) { }
        public GridLength(double value, GridUnitType type) { Value = value; GridUnitType = type; }
        public static GridLength Auto => new GridLength(1, GridUnitType.Auto);
        public double Value { get; }
        public GridUnitType GridUnitType { get; }
    }

    public struct Point
    {
        public Point(double x, double y) { X = x; Y = y; }
        public double X { get; set; }
        public double Y { get; set; }
    }

    public struct Duration
    {
        public Duration(TimeSpan timeSpan) { TimeSpan = timeSpan; }
        /// <summary>
        /// Automatic here is just a zero TimeSpan and cannot be told apart from new
        /// Duration(TimeSpan.Zero); in Silverlight Automatic has no TimeSpan, and reading it throws
        /// InvalidOperationException.
        /// </summary>
        public static Duration Automatic => new Duration();
        public TimeSpan TimeSpan { get; }
    }

    public struct FontWeight
    {
        internal int Weight;
    }

    public static class FontWeights
    {
        public static FontWeight Normal => new FontWeight { Weight = 400 };
    }

    public class ResourceDictionary : DependencyObject, IEnumerable
    {
        readonly Dictionary<object, object> items = new Dictionary<object, object>();
        internal ResourceDictionary Fallback;

        public object this[object key]
        {
            get => items.TryGetValue(key, out object v) ? v : Fallback?[key];
            set => items[key] = value;
        }

        public void Add(object key, object value) => items.Add(key, value);
        public bool Contains(object key) => items.ContainsKey(key) || (Fallback?.Contains(key) ?? false);
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    public abstract class SetterBase : DependencyObject { }

    public sealed class Setter : SetterBase
    {
        public Setter() { }
        public Setter(DependencyProperty property, object value) { Property = property; Value = value; }
        public DependencyProperty Property { get; set; }
        public object Value { get; set; }
    }

    public sealed class SetterBaseCollection : PresentationFrameworkCollection<SetterBase> { }

    [Markup.ContentProperty("Setters")]
    public class Style : DependencyObject
    {
        public Style() { }
        public Style(Type targetType) { TargetType = targetType; }
        public Type TargetType { get; set; }
        public Style BasedOn { get; set; }
        public SetterBaseCollection Setters { get; } = new SetterBaseCollection();

        // Sets each setter's value on the element: its CLR property when it has one, else the dependency property.
        internal void Apply(DependencyObject element)
        {
            // TargetType is never checked against the element, unlike Silverlight, which throws
            // for a style of an unrelated type. Each setter also writes its value outright, so it
            // overwrites any value set on the element before; in Silverlight a local value wins
            // over a style.
            BasedOn?.Apply(element);
            foreach (Setter s in Setters.OfType<Setter>())
            {
                PropertyInfo p = element.GetType().GetProperty(s.Property.Name);
                if (p != null && p.CanWrite) p.SetValue(element, XamlLoader.ConvertValue(s.Value, p.PropertyType, null));
                else element.SetValue(s.Property, s.Value);
            }
        }
    }

    public class FrameworkTemplate : DependencyObject
    {
        internal XElement Xaml;
        internal object Owner;
        internal List<object> Scope;
    }

    public class DataTemplate : FrameworkTemplate
    {
        // Builds a new element tree from the template; its event handlers go to the template's owner (the page).
        public DependencyObject LoadContent() => Xaml == null ? null : (DependencyObject)XamlLoader.LoadTemplate(this);
    }

    // The phone's theme resources (dark theme values), behind every Application.Resources.
    static class Theme
    {
        /// <summary>
        /// Only these few keys are held, with fixed dark-theme values. On a phone the theme holds
        /// many more resources and follows the user's chosen theme and accent colour, and a key
        /// that is missing here reads as null.
        /// </summary>
        internal static readonly ResourceDictionary Resources = Build();

        static ResourceDictionary Build()
        {
            var r = new ResourceDictionary();
            FontFamily normal = new FontFamily("Segoe WP"), semiLight = new FontFamily("Segoe WP SemiLight"), semiBold = new FontFamily("Segoe WP Semibold");
            r.Add("PhoneFontFamilyNormal", normal);
            double[] sizes = { 20, 22.667, 32, 42.667, 72 };
            string[] sizeNames = { "Normal", "Medium", "Large", "ExtraLarge", "ExtraExtraLarge" };
            for (int i = 0; i < sizes.Length; i++) r.Add("PhoneFontSize" + sizeNames[i], sizes[i]);
            string[] brushes = { "Foreground", "#FFFFFFFF", "Subtle", "#99FFFFFF", "Accent", "#FF1BA1E2" };
            for (int i = 0; i < brushes.Length; i += 2) r.Add("Phone" + brushes[i] + "Brush", XamlLoader.ConvertValue(brushes[i + 1], typeof(Brush), null));
            r.Add("PhoneHorizontalMargin", new Thickness(12, 0, 12, 0));
            void TextStyle(string key, FontFamily family, string size, string brush) => r.Add(key, new Style(typeof(TextBlock))
            {
                Setters =
                {
                    new Setter(DependencyProperty.Named(typeof(TextBlock), "FontFamily"), family),
                    new Setter(DependencyProperty.Named(typeof(TextBlock), "FontSize"), r["PhoneFontSize" + size]),
                    new Setter(DependencyProperty.Named(typeof(TextBlock), "Foreground"), r["Phone" + brush + "Brush"]),
                    new Setter(DependencyProperty.Named(typeof(TextBlock), "Margin"), r["PhoneHorizontalMargin"]),
                }
            });
            TextStyle("PhoneTextNormalStyle", normal, "Normal", "Foreground");
            TextStyle("PhoneTextSubtleStyle", normal, "Normal", "Subtle");
            TextStyle("PhoneTextAccentStyle", semiBold, "Normal", "Accent");
            TextStyle("PhoneTextMediumStyle", normal, "Medium", "Foreground");
            TextStyle("PhoneTextLargeStyle", semiLight, "Large", "Foreground");
            TextStyle("PhoneTextExtraLargeStyle", semiLight, "ExtraLarge", "Foreground");
            TextStyle("PhoneTextTitle1Style", semiLight, "ExtraExtraLarge", "Foreground");
            TextStyle("PhoneTextTitle2Style", semiLight, "Large", "Foreground");
            return r;
        }
    }
}
