// Stands in for Silverlight's System.Windows.Media (brushes, colors, transforms, fonts, images, VisualTreeHelper)
// and System.Windows.Media.Animation (Storyboard, DoubleAnimation): values kept, nothing drawn or animated over time.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Markup;

namespace System.Windows
{
    public sealed class PropertyPath : DependencyObject
    {
        public PropertyPath(string path) { Path = path; }
        public string Path { get; }
    }
}

namespace System.Windows.Media
{
    public enum Stretch { None, Fill, Uniform, UniformToFill }

    public struct Color
    {
        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }
        public static Color FromArgb(byte a, byte r, byte g, byte b) => new Color { A = a, R = r, G = g, B = b };
    }

    public static class Colors
    {
        public static Color Black => Color.FromArgb(255, 0, 0, 0);
        public static Color White => Color.FromArgb(255, 255, 255, 255);
        public static Color Transparent => Color.FromArgb(0, 255, 255, 255);
    }

    public abstract class Brush : DependencyObject { }

    public sealed class SolidColorBrush : Brush
    {
        public SolidColorBrush(Color color) { Color = color; }
        public Color Color { get; set; }
    }

    public class FontFamily
    {
        public FontFamily(string familyName) { Source = familyName; }
        public string Source { get; }
        public override string ToString() => Source;
    }

    public abstract class Transform : DependencyObject { }

    public sealed class RotateTransform : Transform
    {
        public double Angle { get; set; }
        public double CenterX { get; set; }
        public double CenterY { get; set; }
    }

    public abstract class ImageSource : DependencyObject { }

    // Walks the element tree (panel children, content, list items) for hosts that look for elements.
    public static class VisualTreeHelper
    {
        /// <summary>
        /// Children here are the panel children, content and element items themselves; the
        /// platform's visual tree also holds each control's template parts, so counts and indexes
        /// differ.
        /// </summary>
        public static int GetChildrenCount(DependencyObject reference) => (reference as UIElement)?.Kids.Count() ?? 0;
        public static DependencyObject GetChild(DependencyObject reference, int childIndex) => ((UIElement)reference).Kids.ElementAt(childIndex);
    }
}

namespace System.Windows.Media.Imaging
{
    [Flags]
    public enum BitmapCreateOptions { None = 0, DelayCreation = 2, IgnoreImageCache = 8, BackgroundCreation = 16 }

    public abstract class BitmapSource : ImageSource
    {
        // Takes the picture's stream; nothing is decoded.
        public void SetSource(Stream streamSource)
        {
            if (streamSource == null) throw new ArgumentNullException(nameof(streamSource));
            HasSource = true;
        }

        internal bool HasSource { get; private set; }
    }

    public sealed class BitmapImage : BitmapSource
    {
        public BitmapImage() { }
        public BitmapImage(Uri uriSource) { UriSource = uriSource; }
        public Uri UriSource { get; set; }
        public BitmapCreateOptions CreateOptions { get; set; }
    }
}

namespace System.Windows.Media.Animation
{
    public abstract class Timeline : DependencyObject
    {
        public Duration Duration { get; set; } = Duration.Automatic;
    }

    public sealed class DoubleAnimation : Timeline
    {
        public double? From { get; set; }
        public double? To { get; set; }
    }

    public sealed class TimelineCollection : PresentationFrameworkCollection<Timeline> { }

    // Begin puts each animated property at its final value at once; Stop puts the values back as they were.
    [ContentProperty("Children")]
    public sealed class Storyboard : Timeline
    {
        public static readonly DependencyProperty TargetNameProperty = DependencyProperty.RegisterAttached("TargetName", typeof(string), typeof(Storyboard), null);
        public static readonly DependencyProperty TargetPropertyProperty = DependencyProperty.RegisterAttached("TargetProperty", typeof(PropertyPath), typeof(Storyboard), null);
        internal FrameworkElement Scope;
        readonly List<Action> undo = new List<Action>();

        public TimelineCollection Children { get; } = new TimelineCollection();
        public static void SetTargetName(Timeline element, string name) => element.SetValue(TargetNameProperty, name);
        public static string GetTargetName(Timeline element) => (string)element.GetValue(TargetNameProperty);
        public static void SetTargetProperty(Timeline element, PropertyPath path) => element.SetValue(TargetPropertyProperty, path);
        public static PropertyPath GetTargetProperty(Timeline element) => (PropertyPath)element.GetValue(TargetPropertyProperty);

        public void Begin()
        {
            Stop();
            foreach (DoubleAnimation a in Children.OfType<DoubleAnimation>())
            {
                object target = Scope?.FindName(GetTargetName(a));
                // Only a plain property name on the target resolves; a dotted or parenthesized
                // path, which the platform walks, finds nothing and throws.
                PropertyInfo p = target?.GetType().GetProperty(GetTargetProperty(a)?.Path ?? "");
                if (p == null) throw new InvalidOperationException("Cannot resolve TargetName " + GetTargetName(a));
                object old = p.GetValue(target);
                undo.Add(() => p.SetValue(target, old));
                // With only From set the value is left at From, while on the platform an animation
                // with From and no To ends at the property's own value.
                if (a.To.HasValue || a.From.HasValue) p.SetValue(target, a.To ?? a.From.Value);
            }
        }

        public void Stop()
        {
            undo.ForEach(u => u());
            undo.Clear();
        }
    }
}
