// Stand-in for Silverlight's System.Windows dependency property system: values kept per object,
// change callbacks raised, bindings read against the inherited DataContext.
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace System.Windows
{
    public delegate void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e);

    public class PropertyMetadata
    {
        public PropertyMetadata(object defaultValue) { DefaultValue = defaultValue; }
        public PropertyMetadata(PropertyChangedCallback propertyChangedCallback) { PropertyChangedCallback = propertyChangedCallback; }
        public PropertyMetadata(object defaultValue, PropertyChangedCallback propertyChangedCallback) { DefaultValue = defaultValue; PropertyChangedCallback = propertyChangedCallback; }
        public object DefaultValue { get; private set; }
        public PropertyChangedCallback PropertyChangedCallback { get; private set; }
    }

    public class DependencyPropertyChangedEventArgs : EventArgs
    {
        internal DependencyPropertyChangedEventArgs(DependencyProperty property, object oldValue, object newValue)
        {
            Property = property; OldValue = oldValue; NewValue = newValue;
        }
        public DependencyProperty Property { get; private set; }
        public object OldValue { get; private set; }
        public object NewValue { get; private set; }
    }

    public class DependencyProperty
    {
        internal Type PropertyType;
        internal PropertyMetadata Metadata;

        public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata typeMetadata)
        {
            // Name and owner are dropped and nothing is recorded, unlike Silverlight; the property
            // is later found only through a static field named with "Property" appended.
            return new DependencyProperty { PropertyType = propertyType, Metadata = typeMetadata };
        }

        public static DependencyProperty RegisterAttached(string name, Type propertyType, Type ownerType, PropertyMetadata defaultMetadata)
        {
            return Register(name, propertyType, ownerType, defaultMetadata);
        }

        internal object DefaultValue
        {
            get
            {
                if (Metadata != null && Metadata.DefaultValue != null) return Metadata.DefaultValue;
                return PropertyType.IsValueType ? Activator.CreateInstance(PropertyType) : null;
            }
        }

        /// <summary>The field "NameProperty" of the type or its bases.</summary>
        internal static DependencyProperty Find(Type type, string name)
        {
            FieldInfo field = type.GetField(name + "Property", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
            return field == null ? null : field.GetValue(null) as DependencyProperty;
        }
    }

    /// <summary>A {Binding} on one property: its path, mode and element name.</summary>
    internal class Binding
    {
        public string Path = "";
        public bool TwoWay;
        public string ElementName;
        public bool HasValue;
        public object LastValue;

        internal object Source(DependencyObject target)
        {
            if (ElementName != null)
            {
                FrameworkElement element = target as FrameworkElement;
                return element == null ? null : element.FindName(ElementName);
            }
            return target is FrameworkElement ? ((FrameworkElement)target).DataContext : null;
        }

        private string[] Parts { get { return Path.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries); } }

        /// <summary>The value that the first count parts of the path lead to from value.</summary>
        private static object Follow(object value, string[] parts, int count)
        {
            for (int i = 0; value != null && i < count; i++)
            {
                // A path segment with an indexer, such as Items[0], matches no property and gives
                // null, unlike Silverlight, which follows indexers.
                PropertyInfo property = value.GetType().GetProperty(parts[i]);
                value = property == null ? null : property.GetValue(value, null);
            }
            return value;
        }

        internal object Evaluate(DependencyObject target)
        {
            object value = Source(target);
            if (value is INotifyPropertyChanged) target.Listen((INotifyPropertyChanged)value);
            string[] parts = Parts;
            return Follow(value, parts, parts.Length);
        }

        internal void WriteBack(DependencyObject target, object value)
        {
            string[] parts = Parts;
            object source = Follow(Source(target), parts, parts.Length - 1);
            if (source == null) return;
            PropertyInfo property = source.GetType().GetProperty(parts[parts.Length - 1]);
            if (property != null && property.CanWrite) property.SetValue(source, Markup.XamlReader.Convert(value, property.PropertyType), null);
        }
    }

    public class DependencyObject
    {
        private readonly Dictionary<DependencyProperty, object> _values = new Dictionary<DependencyProperty, object>();
        private readonly Dictionary<DependencyProperty, Binding> _bindings = new Dictionary<DependencyProperty, Binding>();
        private INotifyPropertyChanged _listened;

        public object GetValue(DependencyProperty dp)
        {
            Binding binding;
            // A bound value is pulled only when read or refreshed, so change callbacks run then,
            // whereas Silverlight pushes the new value as soon as the source reports a change.
            if (_bindings.TryGetValue(dp, out binding))
            {
                // Converted once per source value: a URI string gives one image, not one a read.
                object source = binding.Evaluate(this);
                if (!binding.HasValue || !Equals(source, binding.LastValue))
                {
                    binding.HasValue = true;
                    binding.LastValue = source;
                    Store(dp, Markup.XamlReader.Convert(source, dp.PropertyType), false);
                }
            }
            return ReadLocalValue(dp);
        }

        internal object ReadLocalValue(DependencyProperty dp)
        {
            object value;
            return _values.TryGetValue(dp, out value) ? value : dp.DefaultValue;
        }

        public void SetValue(DependencyProperty dp, object value)
        {
            Binding binding;
            if (_bindings.TryGetValue(dp, out binding))
            {
                if (binding.TwoWay) binding.WriteBack(this, value);
                else _bindings.Remove(dp);
            }
            Store(dp, value, true);
        }

        private void Store(DependencyProperty dp, object value, bool always)
        {
            object old = ReadLocalValue(dp);
            bool had = _values.ContainsKey(dp);
            _values[dp] = value;
            // The first set of a value equal to the default still runs the callback and
            // OnValueChanged with equal old and new values, whereas Silverlight raises no change
            // when the effective value stays the same.
            if (Equals(old, value) && (had || !always)) return;
            if (dp.Metadata != null && dp.Metadata.PropertyChangedCallback != null)
                dp.Metadata.PropertyChangedCallback(this, new DependencyPropertyChangedEventArgs(dp, old, value));
            OnValueChanged(dp, old, value);
        }

        internal virtual void OnValueChanged(DependencyProperty dp, object oldValue, object newValue) { }

        internal void SetBinding(DependencyProperty dp, Binding binding)
        {
            _bindings[dp] = binding;
            GetValue(dp);
        }

        /// <summary>Reads every binding again, raising the changes (a source's PropertyChanged, a new DataContext).</summary>
        internal void RefreshBindings()
        {
            foreach (DependencyProperty dp in new List<DependencyProperty>(_bindings.Keys)) GetValue(dp);
        }

        internal void Listen(INotifyPropertyChanged source)
        {
            // Only one source is listened to per object, the one its last evaluated binding read,
            // unlike Silverlight, where each binding follows its own source.
            if (_listened == source) return;
            if (_listened != null) _listened.PropertyChanged -= Source_PropertyChanged;
            _listened = source;
            source.PropertyChanged += Source_PropertyChanged;
        }

        private void Source_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RefreshBindings();
        }
    }
}
