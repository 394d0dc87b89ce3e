// Stand-in for Silverlight's controls: panels, content controls, text, items, selection,
// buttons, scrolling, images and progress. Values are kept and events raised; there is no
// layout and no drawing.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace System.Windows.Controls
{
    public class Control : FrameworkElement
    {
        public bool IsEnabled { get { return (bool)GetValue(IsEnabledProperty); } set { SetValue(IsEnabledProperty, value); } }
        public FontFamily FontFamily { get; set; } = new FontFamily("Portable User Interface");
    }

    /// <summary>Children that become part of their owner's tree as they are added.</summary>
    public class UIElementCollection : Collection<UIElement>
    {
        private readonly FrameworkElement _owner;
        internal UIElementCollection(FrameworkElement owner) { _owner = owner; }
        protected override void InsertItem(int index, UIElement item) { base.InsertItem(index, item); _owner.Adopt(item); }
    }

    [ContentProperty("Children")]
    public class Panel : FrameworkElement
    {
        public Panel() { Children = new UIElementCollection(this); }
        public UIElementCollection Children { get; private set; }
        public Brush Background { get; set; }
        internal override IEnumerable<DependencyObject> VisualChildren { get { return Children; } }
    }

    public class RowDefinition : DependencyObject { public GridLength Height { get; set; } }
    public class ColumnDefinition : DependencyObject { public GridLength Width { get; set; } }

    public class Grid : Panel
    {
        public static readonly DependencyProperty RowProperty = DependencyProperty.RegisterAttached("Row", typeof(int), typeof(Grid), null);
        public static readonly DependencyProperty ColumnProperty = DependencyProperty.RegisterAttached("Column", typeof(int), typeof(Grid), null);
        public static readonly DependencyProperty ColumnSpanProperty = DependencyProperty.RegisterAttached("ColumnSpan", typeof(int), typeof(Grid), new PropertyMetadata(1));
        public List<RowDefinition> RowDefinitions { get; } = new List<RowDefinition>();
        public List<ColumnDefinition> ColumnDefinitions { get; } = new List<ColumnDefinition>();
    }

    public enum Orientation { Vertical, Horizontal }

    public class StackPanel : Panel
    {
        public Orientation Orientation { get; set; }
    }

    [ContentProperty("Content")]
    public class ContentControl : Control
    {
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(object), typeof(ContentControl), new PropertyMetadata((d, e) => ((FrameworkElement)d).Adopt(e.NewValue)));
        public object Content { get { return GetValue(ContentProperty); } set { SetValue(ContentProperty, value); } }
        internal override IEnumerable<DependencyObject> VisualChildren { get { return Content is UIElement ? new[] { (DependencyObject)Content } : Enumerable.Empty<DependencyObject>(); } }
    }

    [ContentProperty("Content")]
    public class UserControl : Control
    {
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(UIElement), typeof(UserControl), new PropertyMetadata((d, e) => ((FrameworkElement)d).Adopt(e.NewValue)));
        public UIElement Content { get { return (UIElement)GetValue(ContentProperty); } set { SetValue(ContentProperty, value); } }
        internal override IEnumerable<DependencyObject> VisualChildren { get { return Content != null ? new[] { (DependencyObject)Content } : Enumerable.Empty<DependencyObject>(); } }
    }

    /// <summary>
    /// Markup content goes into Text here, whereas Silverlight's TextBlock takes its content as
    /// Inlines.
    /// </summary>
    [ContentProperty("Text")]
    public class TextBlock : FrameworkElement
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(TextBlock), new PropertyMetadata(""));
        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value); } }
        public FontFamily FontFamily { get; set; } = new FontFamily("Portable User Interface");
        public FontSource FontSource { get; set; }
    }

    public class TextBox : Control
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(TextBox), new PropertyMetadata(""));
        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value); } }
        public FontSource FontSource { get; set; }
    }

    public class Button : ButtonBase { }

    public class HyperlinkButton : ButtonBase { }

    public enum ScrollBarVisibility { Disabled, Auto, Hidden, Visible }

    public class ScrollViewer : ContentControl
    {
        public ScrollBarVisibility VerticalScrollBarVisibility { get; set; }
        public double VerticalOffset { get; private set; }

        /// <summary>The content's stacked height less this viewer's own Height.</summary>
        public double ScrollableHeight { get { return Math.Max(0, StackedHeight(Content as DependencyObject) - ActualHeight); } }

        /// <summary>
        /// The offset takes effect at once, clamped to between 0 and ScrollableHeight, whereas
        /// Silverlight applies ScrollToVerticalOffset on the next layout pass.
        /// </summary>
        public void ScrollToVerticalOffset(double offset) { VerticalOffset = Math.Min(Math.Max(offset, 0), ScrollableHeight); }

        private static double StackedHeight(DependencyObject element)
        {
            FrameworkElement framework = element as FrameworkElement;
            if (framework == null) return 0;
            if (!double.IsNaN(framework.Height)) return framework.Height;
            return framework.VisualChildren.Sum(child => StackedHeight(child));
        }
    }

    public class Image : FrameworkElement
    {
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(ImageSource), typeof(Image), new PropertyMetadata(OnSourceChanged));
        public ImageSource Source { get { return (ImageSource)GetValue(SourceProperty); } set { SetValue(SourceProperty, value); } }
        public event EventHandler<ExceptionRoutedEventArgs> ImageFailed;

        private static void OnSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Image image = (Image)d;
            if (e.OldValue is BitmapImage) ((BitmapImage)e.OldValue).ImageFailed -= image.Source_ImageFailed;
            if (e.NewValue is BitmapImage) ((BitmapImage)e.NewValue).ImageFailed += image.Source_ImageFailed;
        }

        private void Source_ImageFailed(object sender, ExceptionRoutedEventArgs e)
        {
            if (ImageFailed != null) ImageFailed(this, e);
        }
    }

    public class ProgressBar : RangeBase { }

    public class SelectionChangedEventArgs : RoutedEventArgs
    {
        public SelectionChangedEventArgs(IList removedItems, IList addedItems) { RemovedItems = removedItems; AddedItems = addedItems; }
        public IList AddedItems { get; private set; }
        public IList RemovedItems { get; private set; }
    }

    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

    /// <summary>One element per item: a UI element is its own container, other items are made from ItemTemplate with the item as DataContext.</summary>
    [ContentProperty("Items")]
    public class ItemsControl : Control
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(ItemsControl), new PropertyMetadata((d, e) => ((ItemsControl)d).OnItemsSourceChanged(e.OldValue, e.NewValue)));
        private readonly List<DependencyObject> _containers = new List<DependencyObject>();

        public ItemsControl()
        {
            Items = new ObservableCollection<object>();
            ((ObservableCollection<object>)Items).CollectionChanged += (s, e) => { if (ItemsSource == null) Generate(); };
        }

        public IList<object> Items { get; private set; }
        public IEnumerable ItemsSource { get { return (IEnumerable)GetValue(ItemsSourceProperty); } set { SetValue(ItemsSourceProperty, value); } }
        public DataTemplate ItemTemplate { get; set; }

        internal IList CurrentItems { get { return ItemsSource != null ? ItemsSource.Cast<object>().ToList() : Items.ToList(); } }
        internal override IEnumerable<DependencyObject> VisualChildren { get { return _containers; } }

        /// <summary>
        /// Setting ItemsSource while Items holds entries is accepted here and Items is then
        /// ignored, whereas Silverlight throws InvalidOperationException in that case.
        /// </summary>
        private void OnItemsSourceChanged(object oldValue, object newValue)
        {
            if (oldValue is INotifyCollectionChanged) ((INotifyCollectionChanged)oldValue).CollectionChanged -= Source_CollectionChanged;
            if (newValue is INotifyCollectionChanged) ((INotifyCollectionChanged)newValue).CollectionChanged += Source_CollectionChanged;
            Generate();
        }

        private void Source_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) { Generate(); }

        /// <summary>Keeps the container of each item still there and makes those of new items.</summary>
        private void Generate()
        {
            List<DependencyObject> old = new List<DependencyObject>(_containers);
            _containers.Clear();
            foreach (object item in CurrentItems)
            {
                DependencyObject container = item as UIElement ?? old.FirstOrDefault(c => c is FrameworkElement && ((FrameworkElement)c).ReadLocalValue(DataContextProperty) == item && !_containers.Contains(c));
                if (container == null)
                {
                    container = ItemTemplate != null ? ItemTemplate.LoadContent() : new TextBlock { Text = item == null ? "" : item.ToString() };
                    if (container is FrameworkElement) ((FrameworkElement)container).DataContext = item;
                }
                _containers.Add(container);
                if (!old.Contains(container)) Adopt(container);
            }
        }
    }

    public class ComboBox : Selector { }

    public class ComboBoxItem : ContentControl { }
}

namespace System.Windows.Controls.Primitives
{
    public class ButtonBase : ContentControl
    {
        public event RoutedEventHandler Click;

        /// <summary>The user clicks: Click is raised unless the button is disabled.</summary>
        internal void PerformClick()
        {
            if (IsEnabled && Click != null) Click(this, new RoutedEventArgs { OriginalSource = this });
        }
    }

    public class Selector : ItemsControl
    {
        /// <summary>
        /// The index is neither moved nor cleared when items are added or removed, whereas
        /// Silverlight's Selector keeps its selection in step with its items.
        /// </summary>
        private int _selectedIndex = -1;

        public event SelectionChangedEventHandler SelectionChanged;

        /// <summary>
        /// SelectedItem is private here, whereas Silverlight's Selector exposes it publicly and
        /// lets it be set.
        /// </summary>
        private object SelectedItem { get { return _selectedIndex < 0 ? null : CurrentItems[_selectedIndex]; } }

        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                if (value < -1 || value >= CurrentItems.Count) throw new ArgumentException("SelectedIndex");
                if (value == _selectedIndex) return;
                object removed = SelectedItem;
                _selectedIndex = value;
                object added = SelectedItem;
                if (SelectionChanged != null)
                    SelectionChanged(this, new SelectionChangedEventArgs(removed == null ? new object[0] : new[] { removed }, added == null ? new object[0] : new[] { added }));
            }
        }
    }

    public class RangeBase : Control
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(RangeBase), null);
        public double Value { get { return (double)GetValue(ValueProperty); } set { SetValue(ValueProperty, value); } }
    }

    [ContentProperty("Child")]
    public class Popup : FrameworkElement
    {
        private UIElement _child;
        public UIElement Child { get { return _child; } set { _child = value; Adopt(value); } }
        internal override IEnumerable<DependencyObject> VisualChildren { get { return _child != null ? new[] { (DependencyObject)_child } : Enumerable.Empty<DependencyObject>(); } }
    }
}
