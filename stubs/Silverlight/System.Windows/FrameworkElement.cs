// Stand-in for Silverlight's UIElement and FrameworkElement: the element tree, names, DataContext
// inherited down the tree, Loaded, mouse events. There is no layout: ActualWidth is Width.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;

namespace System.Windows
{
    public enum Visibility { Visible, Collapsed }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class RoutedEventArgs : EventArgs
    {
        public object OriginalSource { get; internal set; }
    }

    public class ExceptionRoutedEventArgs : RoutedEventArgs
    {
        public Exception ErrorException { get; internal set; }
    }

    public class UIElement : DependencyObject
    {
        public static readonly DependencyProperty VisibilityProperty = DependencyProperty.Register("Visibility", typeof(Visibility), typeof(UIElement), null);

        public Visibility Visibility { get { return (Visibility)GetValue(VisibilityProperty); } set { SetValue(VisibilityProperty, value); } }
        public Transform RenderTransform { get; set; }
        public Geometry Clip { get; set; }

        public event MouseEventHandler MouseEnter;
        public event MouseEventHandler MouseLeave;
        public event MouseEventHandler MouseMove;

        /// <summary>The pointer enters (0), moves over (1) or leaves (2) this element.</summary>
        internal void RaiseMouse(int kind, Point position)
        {
            MouseEventHandler handler = kind == 0 ? MouseEnter : kind == 1 ? MouseMove : MouseLeave;
            if (handler != null) handler(this, new MouseEventArgs(position));
        }

        internal virtual IEnumerable<DependencyObject> VisualChildren { get { return Enumerable.Empty<DependencyObject>(); } }
    }

    public class FrameworkElement : UIElement
    {
        public static readonly DependencyProperty DataContextProperty = DependencyProperty.Register("DataContext", typeof(object), typeof(FrameworkElement), null);
        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.Register("IsEnabled", typeof(bool), typeof(FrameworkElement), new PropertyMetadata(true));
        public static readonly DependencyProperty WidthProperty = DependencyProperty.Register("Width", typeof(double), typeof(FrameworkElement), new PropertyMetadata(double.NaN));
        public static readonly DependencyProperty HeightProperty = DependencyProperty.Register("Height", typeof(double), typeof(FrameworkElement), new PropertyMetadata(double.NaN));

        private ResourceDictionary _resources;
        internal Dictionary<string, object> NameScope;
        internal DependencyObject VisualParent;
        private bool _loaded;

        public string Name { get; set; }
        public double Width { get { return (double)GetValue(WidthProperty); } set { SetValue(WidthProperty, value); } }
        public double Height { get { return (double)GetValue(HeightProperty); } set { SetValue(HeightProperty, value); } }
        /// <summary>
        /// Silverlight fills ActualWidth and ActualHeight from its layout pass; this stub has no
        /// layout, so they only echo Width and Height, and an unset (NaN) size reads as 0.
        /// </summary>
        public double ActualWidth { get { return double.IsNaN(Width) ? 0 : Width; } }
        public double ActualHeight { get { return double.IsNaN(Height) ? 0 : Height; } }
        public DependencyObject Parent { get { return VisualParent; } }

        public ResourceDictionary Resources
        {
            get { return _resources ?? (_resources = new ResourceDictionary()); }
            set { _resources = value; }
        }

        /// <summary>Its own value, else its parent's.</summary>
        public object DataContext
        {
            get
            {
                for (DependencyObject element = this; element != null; element = (element as FrameworkElement)?.VisualParent)
                {
                    object value = element.ReadLocalValue(DataContextProperty);
                    if (value != null) return value;
                }
                return null;
            }
            set { SetValue(DataContextProperty, value); }
        }

        public event RoutedEventHandler Loaded;
        public event EventHandler LayoutUpdated;

        public object FindName(string name)
        {
            for (FrameworkElement element = this; element != null; element = element.VisualParent as FrameworkElement)
            {
                object found;
                if (element.NameScope != null && element.NameScope.TryGetValue(name, out found)) return found;
            }
            return null;
        }

        internal override void OnValueChanged(DependencyProperty dp, object oldValue, object newValue)
        {
            if (dp == DataContextProperty) RefreshTree(this);
        }

        /// <summary>A child taken into this element's tree: its parent, DataContext and Loaded.</summary>
        internal void Adopt(object child)
        {
            FrameworkElement element = child as FrameworkElement;
            if (element == null) return;
            element.VisualParent = this;
            RefreshTree(element);
            if (_loaded) element.RaiseLoaded();
        }

        internal static void RefreshTree(DependencyObject element)
        {
            element.RefreshBindings();
            if (element is UIElement)
                foreach (DependencyObject child in ((UIElement)element).VisualChildren.ToList()) RefreshTree(child);
        }

        internal void RaiseLoaded()
        {
            if (_loaded) return;
            _loaded = true;
            foreach (DependencyObject child in VisualChildren.ToList())
                if (child is FrameworkElement) ((FrameworkElement)child).RaiseLoaded();
            if (Loaded != null) Loaded(this, new RoutedEventArgs { OriginalSource = this });
            // LayoutUpdated is raised exactly once here, right after Loaded; in Silverlight it
            // fires again after every layout pass.
            if (LayoutUpdated != null) LayoutUpdated(this, EventArgs.Empty);
        }
    }

    public class ResourceDictionary : Dictionary<object, object>
    {
        public bool Contains(object key) { return ContainsKey(key); }
    }

    public class DataTemplate : DependencyObject
    {
        internal Func<DependencyObject> Factory;

        public DependencyObject LoadContent() { return Factory == null ? null : Factory(); }
    }

    public struct Point
    {
        public Point(double x, double y) : this() { X = x; Y = y; }
        public double X { get; set; }
        public double Y { get; set; }
        public override string ToString() { return X.ToString(Globalization.CultureInfo.InvariantCulture) + "," + Y.ToString(Globalization.CultureInfo.InvariantCulture); }
        public string ToString(IFormatProvider provider) { return X.ToString(provider) + "," + Y.ToString(provider); }
    }

    public struct Rect
    {
        /// <summary>
        /// Silverlight's Rect throws ArgumentException for a negative width or height; this stub
        /// stores any value without a check.
        /// </summary>
        public Rect(double x, double y, double width, double height) : this() { X = x; Y = y; Width = width; Height = height; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public double Left { get { return X; } }
        public double Top { get { return Y; } }
        public bool Contains(Point point) { return point.X >= X && point.X <= X + Width && point.Y >= Y && point.Y <= Y + Height; }
    }

    public enum GridUnitType { Auto, Pixel, Star }

    public struct GridLength
    {
        public GridLength(double pixels) : this(pixels, GridUnitType.Pixel) { }
        public GridLength(double value, GridUnitType type) : this() { Value = value; GridUnitType = type; }
        public double Value { get; private set; }
        public GridUnitType GridUnitType { get; private set; }
        public bool IsAuto { get { return GridUnitType == GridUnitType.Auto; } }
        public bool IsStar { get { return GridUnitType == GridUnitType.Star; } }
    }
}
