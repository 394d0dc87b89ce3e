// Stand-in for Silverlight's XAML reader: elements to types by xmlns, attributes to properties
// (attached ones too), property elements, content properties, x:Name, x:Key, event handlers on
// the component, {Binding} and data templates built again for each item.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Xml.Linq;

namespace System.Windows.Markup
{
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name) { Name = name; }
        public string Name { get; private set; }
    }

    public static class XamlReader
    {
        private const string Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        private static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";
        private static readonly string[] PresentationNamespaces = { "System.Windows", "System.Windows.Controls", "System.Windows.Controls.Primitives", "System.Windows.Media", "System.Windows.Media.Animation", "System.Windows.Media.Imaging" };

        public static object Load(string xaml) { return Build(xaml, null); }

        /// <summary>Builds the XAML onto component, or onto a new object when it is null.</summary>
        internal static object Build(string xaml, object component)
        {
            return CreateScoped(XElement.Parse(xaml), component, component);
        }

        /// <summary>Builds element with a name scope of its own, held by the element built.</summary>
        private static object CreateScoped(XElement element, object instance, object component)
        {
            Dictionary<string, object> scope = new Dictionary<string, object>();
            object result = Create(element, instance, component, scope);
            if (result is FrameworkElement) ((FrameworkElement)result).NameScope = scope;
            return result;
        }

        private static Type TypeOf(XName name)
        {
            string ns = name.NamespaceName;
            string typeName = name.LocalName;
            if (ns == Presentation)
            {
                Assembly stand = typeof(XamlReader).Assembly;
                // An element name that matches no type here ends in InvalidOperationException from
                // First, where Silverlight's reader throws XamlParseException; only this
                // assembly's types are searched for the presentation namespace.
                return PresentationNamespaces.Select(n => stand.GetType(n + "." + typeName)).First(t => t != null);
            }
            string[] parts = ns.Substring("clr-namespace:".Length).Split(';');
            string full = parts[0] + "." + typeName;
            IEnumerable<Assembly> assemblies = parts.Length > 1
                ? new[] { Assembly.Load(parts[1].Substring("assembly=".Length)) }
                : AppDomain.CurrentDomain.GetAssemblies();
            return assemblies.Select(a => a.GetType(full)).First(t => t != null);
        }

        private static object Create(XElement element, object instance, object component, Dictionary<string, object> scope)
        {
            Type type = TypeOf(element.Name);
            if (type == typeof(DataTemplate)) return Template(element, component);
            if (instance == null) instance = Activator.CreateInstance(type);
            if (component == null) component = instance;

            foreach (XAttribute attribute in element.Attributes())
            {
                if (attribute.IsNamespaceDeclaration || attribute.Name == X + "Class" || attribute.Name == X + "Key") continue;
                if (attribute.Name == X + "Name" || attribute.Name.LocalName == "Name")
                {
                    scope[attribute.Value] = instance;
                    if (instance is FrameworkElement) ((FrameworkElement)instance).Name = attribute.Value;
                    continue;
                }
                SetMember(instance, attribute.Name, attribute.Value, component);
            }

            List<XElement> content = new List<XElement>();
            foreach (XElement child in element.Elements())
            {
                string local = child.Name.LocalName;
                if (local.Contains("."))
                {
                    string property = local.Substring(local.IndexOf('.') + 1);
                    List<object> values = child.Elements().Select(e => Create(e, null, component, scope)).ToList();
                    SetProperty(instance, property, values, child.Elements().ToList());
                }
                else content.Add(child);
            }

            ContentPropertyAttribute contentProperty = (ContentPropertyAttribute)type.GetCustomAttributes(typeof(ContentPropertyAttribute), true).FirstOrDefault();
            if (content.Count > 0)
                SetProperty(instance, contentProperty.Name, content.Select(e => Create(e, null, component, scope)).ToList(), content);
            else if (!element.HasElements && !string.IsNullOrWhiteSpace(element.Value) && contentProperty != null)
                SetMember(instance, contentProperty.Name, element.Value.Trim(), component);
            return instance;
        }

        /// <summary>A template keeps its markup and builds it again, in a scope of its own, for each item.</summary>
        private static DataTemplate Template(XElement element, object component)
        {
            XElement body = element.Elements().First();
            return new DataTemplate { Factory = () => (DependencyObject)CreateScoped(body, null, component) };
        }

        /// <summary>Property-element or content values: a collection gets them added, another property the one value.</summary>
        private static void SetProperty(object instance, string name, List<object> values, List<XElement> elements)
        {
            PropertyInfo property = instance.GetType().GetProperty(name);
            object current = property.GetValue(instance, null);
            if (current is ResourceDictionary)
            {
                ResourceDictionary resources = (ResourceDictionary)current;
                for (int i = 0; i < values.Count; i++) resources.Add((string)elements[i].Attribute(X + "Key") ?? (string)elements[i].Attribute(X + "Name"), values[i]);
            }
            else if (current is IList && !(values.Count == 1 && property.PropertyType.IsInstanceOfType(values[0]) && property.CanWrite))
            {
                foreach (object value in values) ((IList)current).Add(value);
            }
            else property.SetValue(instance, values.Single(), null);
        }

        private static void SetMember(object instance, XName name, string value, object component)
        {
            string local = name.LocalName;
            Binding binding = ParseBinding(value);
            if (local.Contains("."))
            {
                Type owner = TypeOf(XName.Get(local.Substring(0, local.IndexOf('.')), name.NamespaceName == "" ? Presentation : name.NamespaceName));
                DependencyProperty attached = DependencyProperty.Find(owner, local.Substring(local.IndexOf('.') + 1));
                if (binding != null) ((DependencyObject)instance).SetBinding(attached, binding);
                else ((DependencyObject)instance).SetValue(attached, Convert(value, attached.PropertyType));
                return;
            }

            EventInfo handler = instance.GetType().GetEvent(local);
            if (handler != null)
            {
                MethodInfo method = component.GetType().GetMethod(value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                handler.AddEventHandler(instance, Delegate.CreateDelegate(handler.EventHandlerType, component, method));
                return;
            }

            if (binding != null)
            {
                ((DependencyObject)instance).SetBinding(DependencyProperty.Find(instance.GetType(), local), binding);
                return;
            }
            PropertyInfo property = instance.GetType().GetProperty(local);
            property.SetValue(instance, Convert(value, property.PropertyType), null);
        }

        /// <summary>"{Binding}", "{Binding Path}", "{Binding Path=P, Mode=TwoWay, ElementName=E}".</summary>
        private static Binding ParseBinding(string value)
        {
            value = value.Trim();
            // Only {Binding} is read: {StaticResource} and other markup extensions give null here
            // and their text is then set as a literal value, unlike Silverlight, which resolves
            // them.
            if (!value.StartsWith("{Binding")) return null;
            Binding binding = new Binding();
            // Keys other than Path, Mode and ElementName, such as Converter or Source, are dropped
            // without error, and any Mode other than TwoWay acts as one-way, unlike Silverlight.
            foreach (string part in value.Substring(8, value.Length - 9).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(p => p.Trim()))
            {
                string[] pair = part.Split('=');
                if (pair.Length == 1) binding.Path = pair[0];
                else if (pair[0].Trim() == "Path") binding.Path = pair[1].Trim();
                else if (pair[0].Trim() == "Mode") binding.TwoWay = pair[1].Trim() == "TwoWay";
                else if (pair[0].Trim() == "ElementName") binding.ElementName = pair[1].Trim();
            }
            return binding;
        }

        /// <summary>The value as the type wants it: text to numbers, enums, times, URIs, images, brushes and lengths.</summary>
        internal static object Convert(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value)) return value;
            if (Nullable.GetUnderlyingType(type) != null) type = Nullable.GetUnderlyingType(type);
            if (type == typeof(ImageSource) && value is Uri) return new BitmapImage((Uri)value);
            if (type == typeof(string)) return System.Convert.ToString(value, CultureInfo.InvariantCulture);
            if (!(value is string)) return type.IsEnum ? Enum.ToObject(type, value) : System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);

            string text = (string)value;
            if (type == typeof(ImageSource)) return text == "" ? null : new BitmapImage(new Uri(text, UriKind.RelativeOrAbsolute));
            if (type == typeof(double)) return text == "Auto" ? double.NaN : double.Parse(text, CultureInfo.InvariantCulture);
            if (type.IsEnum) return Enum.Parse(type, text);
            if (type == typeof(TimeSpan)) return TimeSpan.Parse(text, CultureInfo.InvariantCulture);
            if (type == typeof(KeyTime)) return KeyTime.FromTimeSpan(TimeSpan.Parse(text, CultureInfo.InvariantCulture));
            if (type == typeof(KeySpline)) return KeySpline.Parse(text);
            if (type == typeof(Uri)) return new Uri(text, UriKind.RelativeOrAbsolute);
            if (type == typeof(Brush)) return new SolidColorBrush(ParseColor(text));
            if (type == typeof(GridLength))
            {
                if (text == "Auto") return new GridLength(1, GridUnitType.Auto);
                if (text.EndsWith("*")) return new GridLength(text == "*" ? 1 : double.Parse(text.TrimEnd('*'), CultureInfo.InvariantCulture), GridUnitType.Star);
                return new GridLength(double.Parse(text, CultureInfo.InvariantCulture));
            }
            if (type == typeof(object)) return text;
            // Text for a type with no case above, such as Point or Color, reaches ChangeType and
            // throws, while Silverlight's XAML parser converts strings like "0,0" and "Red".
            return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        private static Color ParseColor(string text)
        {
            // Only the fifteen names defined on Colors are found, whereas Silverlight's XAML
            // accepts the full set of named colours such as AliceBlue.
            if (!text.StartsWith("#")) return (Color)typeof(Colors).GetProperty(text).GetValue(null, null);
            uint argb = uint.Parse(text.Substring(1), NumberStyles.HexNumber);
            if (text.Length == 7) argb |= 0xFF000000;
            return Color.FromArgb((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb);
        }
    }
}
