// Stand-in for Silverlight's System.Windows.Media: the visual tree helper, transforms, geometry,
// colours, brushes, fonts and frames. Values are kept; nothing is drawn.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Markup;

namespace System.Windows.Media
{
    public static class VisualTreeHelper
    {
        private static List<DependencyObject> Children(DependencyObject reference)
        {
            return reference is UIElement ? ((UIElement)reference).VisualChildren.ToList() : new List<DependencyObject>();
        }

        public static int GetChildrenCount(DependencyObject reference) { return Children(reference).Count; }
        public static DependencyObject GetChild(DependencyObject reference, int childIndex) { return Children(reference)[childIndex]; }
        public static DependencyObject GetParent(DependencyObject reference) { return reference is FrameworkElement ? ((FrameworkElement)reference).VisualParent : null; }
    }

    public static class CompositionTarget
    {
        /// <summary>Raised once a frame by the UI loop while it has handlers.</summary>
        public static event EventHandler Rendering
        {
            add { Deployment.Current.Dispatcher.Frame += value; }
            remove { Deployment.Current.Dispatcher.Frame -= value; }
        }
    }

    public abstract class Transform : DependencyObject { }

    [ContentProperty("Children")]
    public class TransformGroup : Transform
    {
        public Collection<Transform> Children { get; set; } = new Collection<Transform>();
    }

    public class ScaleTransform : Transform
    {
        public double ScaleX { get; set; } = 1;
        public double ScaleY { get; set; } = 1;
        public double CenterX { get; set; }
        public double CenterY { get; set; }
    }

    /// <summary>
    /// No AngleX, AngleY or centre properties here, unlike Silverlight, so setting them from XAML
    /// fails.
    /// </summary>
    public class SkewTransform : Transform { }

    /// <summary>
    /// No Angle or centre properties here, unlike Silverlight's RotateTransform, so setting them
    /// from XAML fails.
    /// </summary>
    public class RotateTransform : Transform { }

    public class TranslateTransform : Transform
    {
        public double X { get; set; }
        public double Y { get; set; }
    }

    public abstract class Geometry : DependencyObject { }

    public enum FillRule { EvenOdd, Nonzero }

    public class PathGeometry : Geometry
    {
        public PathFigureCollection Figures { get; set; } = new PathFigureCollection();
        public FillRule FillRule { get; set; }
    }

    public class PathFigureCollection : Collection<PathFigure> { }

    /// <summary>
    /// Lacks Silverlight's IsClosed and IsFilled, so XAML setting them fails.
    /// </summary>
    public class PathFigure : DependencyObject
    {
        public Point StartPoint { get; set; }
        public PathSegmentCollection Segments { get; set; } = new PathSegmentCollection();
    }

    public abstract class PathSegment : DependencyObject { }

    public class PathSegmentCollection : Collection<PathSegment> { }

    public class LineSegment : PathSegment
    {
        public Point Point { get; set; }
    }

    public struct Color
    {
        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }

        public static Color FromArgb(byte a, byte r, byte g, byte b) { return new Color { A = a, R = r, G = g, B = b }; }

        public override string ToString() { return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", A, R, G, B); }
    }

    /// <summary>Silverlight's named colours.</summary>
    public sealed class Colors
    {
        public static Color Black { get { return Color.FromArgb(255, 0, 0, 0); } }
        public static Color Blue { get { return Color.FromArgb(255, 0, 0, 255); } }
        public static Color Brown { get { return Color.FromArgb(255, 165, 42, 42); } }
        public static Color Cyan { get { return Color.FromArgb(255, 0, 255, 255); } }
        public static Color DarkGray { get { return Color.FromArgb(255, 169, 169, 169); } }
        public static Color Gray { get { return Color.FromArgb(255, 128, 128, 128); } }
        public static Color Green { get { return Color.FromArgb(255, 0, 128, 0); } }
        public static Color LightGray { get { return Color.FromArgb(255, 211, 211, 211); } }
        public static Color Magenta { get { return Color.FromArgb(255, 255, 0, 255); } }
        public static Color Orange { get { return Color.FromArgb(255, 255, 165, 0); } }
        public static Color Purple { get { return Color.FromArgb(255, 128, 0, 128); } }
        public static Color Red { get { return Color.FromArgb(255, 255, 0, 0); } }
        public static Color Transparent { get { return Color.FromArgb(0, 255, 255, 255); } }
        public static Color White { get { return Color.FromArgb(255, 255, 255, 255); } }
        public static Color Yellow { get { return Color.FromArgb(255, 255, 255, 0); } }
    }

    public abstract class Brush : DependencyObject { }

    public class SolidColorBrush : Brush
    {
        /// <summary>
        /// Only this constructor exists, unlike Silverlight's, which also has a parameterless one,
        /// so a SolidColorBrush element in XAML cannot be created by the reader.
        /// </summary>
        public SolidColorBrush(Color color) { Color = color; }
        public Color Color { get; set; }
    }

    public class FontFamily
    {
        public FontFamily(string familyName) { Source = familyName; }
        public string Source { get; private set; }
    }

    /// <summary>A downloaded font: the stream it was made from.</summary>
    public class FontSource
    {
        public FontSource(Stream stream) { Stream = stream; }
        internal Stream Stream { get; private set; }
    }

    public abstract class ImageSource : DependencyObject { }
}
