// Stand-in for Silverlight's browser bridge: the page that hosts the plug-in, its object element,
// window and document. There is no script engine: a window the page opens and a script it
// evaluates are printed. HtmlPage stays disabled until a host sets up a page.
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace System.Windows.Browser
{
    public enum MouseButtons { None = 0, Left = 1, Right = 2, Middle = 4 }

    public class ScriptObject
    {
        internal readonly Dictionary<string, object> Properties = new Dictionary<string, object>();
        internal readonly Dictionary<string, Func<object[], object>> Methods = new Dictionary<string, Func<object[], object>>();

        public virtual object GetProperty(string name)
        {
            object value;
            return Properties.TryGetValue(name, out value) ? value : null;
        }

        public virtual void SetProperty(string name, object value) { Properties[name] = value; }

        public object Invoke(string name, params object[] args) { return Methods[name](args); }
    }

    public class HtmlObject : ScriptObject
    {
        private readonly Dictionary<string, List<EventHandler<HtmlEventArgs>>> _events = new Dictionary<string, List<EventHandler<HtmlEventArgs>>>();

        public bool AttachEvent(string eventName, EventHandler<HtmlEventArgs> handler)
        {
            if (!_events.ContainsKey(eventName)) _events[eventName] = new List<EventHandler<HtmlEventArgs>>();
            _events[eventName].Add(handler);
            return true;
        }

        /// <summary>The browser raises eventName on this object.</summary>
        internal void RaiseEvent(string eventName, HtmlEventArgs e)
        {
            List<EventHandler<HtmlEventArgs>> handlers;
            if (!_events.TryGetValue(eventName, out handlers)) return;
            e.EventType = eventName;
            e.Source = this;
            foreach (EventHandler<HtmlEventArgs> handler in handlers.ToList()) handler(this, e);
        }
    }

    public class HtmlElement : HtmlObject
    {
        private readonly Dictionary<string, string> _attributes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        internal HtmlElement(string tagName) { TagName = tagName; Children = new List<ScriptObject>(); }

        internal string TagName { get; private set; }
        public IList<ScriptObject> Children { get; private set; }

        /// <summary>Markup written after the children (the plug-in's install prompt).</summary>
        internal string InnerText = "";

        public string GetAttribute(string name)
        {
            string value;
            return _attributes.TryGetValue(name, out value) ? value : null;
        }

        public void SetAttribute(string name, string value) { _attributes[name] = value; }

        public void AppendChild(HtmlElement element) { Children.Add(element); }

        public void RemoveChild(HtmlElement element) { Children.Remove(element); }

        public override object GetProperty(string name)
        {
            if (name == "tagName") return TagName;
            if (name == "innerHTML") return Properties.ContainsKey(name) ? Properties[name] : string.Concat(Children.OfType<HtmlElement>().Select(c => c.OuterHtml)) + InnerText;
            return base.GetProperty(name) ?? GetAttribute(name);
        }

        private static readonly string[] VoidElements = { "area", "base", "br", "col", "embed", "hr", "img", "input", "link", "meta", "param", "source", "track", "wbr" };

        internal string OuterHtml
        {
            get
            {
                StringBuilder html = new StringBuilder("<" + TagName);
                // Attribute values are written as they are, so a quote inside a value is not
                // escaped, whereas a browser's innerHTML writes it as &quot;.
                foreach (KeyValuePair<string, string> attribute in _attributes) html.Append(" " + attribute.Key + "=\"" + attribute.Value + "\"");
                // A void element such as param has no end tag.
                if (VoidElements.Contains(TagName.ToLowerInvariant())) return html.Append(">").ToString();
                return html.Append(">" + GetProperty("innerHTML") + "</" + TagName + ">").ToString();
            }
        }
    }

    public class HtmlDocument : HtmlObject
    {
        internal HtmlDocument() { Body = new HtmlElement("body"); }
        public HtmlElement Body { get; private set; }
        public HtmlElement CreateElement(string tagName) { return new HtmlElement(tagName); }
    }

    public class HtmlWindow : HtmlObject
    {
        internal HtmlWindow()
        {
            ScriptObject clipboard = new ScriptObject();
            clipboard.Methods["setData"] = args => { clipboard.Properties["text"] = args[1]; return true; };
            clipboard.Methods["getData"] = args => clipboard.GetProperty("text") ?? "";
            Properties["clipboardData"] = clipboard;
        }

        public void Navigate(Uri navigateToUri, string target)
        {
            Console.WriteLine("navigate: " + navigateToUri.OriginalString + " " + target);
        }

        public object Eval(string code)
        {
            Console.WriteLine("eval: " + code);
            // This always gives null, whereas Silverlight returns the result of the script it
            // evaluated.
            return null;
        }
    }

    public class BrowserInformation
    {
        internal BrowserInformation() { }
        /// <summary>
        /// The user agent is a fixed string, whereas Silverlight reports the hosting browser's user
        /// agent.
        /// </summary>
        public string UserAgent { get { return "Mozilla/5.0 (X11; Linux) SilverlightHost"; } }
    }

    public class HtmlEventArgs : EventArgs
    {
        internal HtmlEventArgs(ScriptObject eventObject) { EventObject = eventObject; }

        public bool AltKey { get; internal set; }
        public int CharacterCode { get; internal set; }
        public int ClientX { get; internal set; }
        public int ClientY { get; internal set; }
        public bool CtrlKey { get; internal set; }
        public ScriptObject EventObject { get; private set; }
        public string EventType { get; internal set; }
        public int KeyCode { get; internal set; }
        public MouseButtons MouseButton { get; internal set; }
        public int OffsetX { get; internal set; }
        public int OffsetY { get; internal set; }
        public int ScreenX { get; internal set; }
        public int ScreenY { get; internal set; }
        public bool ShiftKey { get; internal set; }
        public HtmlObject Source { get; internal set; }
        internal bool DefaultPrevented;

        public void PreventDefault() { DefaultPrevented = true; }
    }

    public static class HtmlPage
    {
        public static bool IsEnabled { get; private set; }
        /// <summary>
        /// Document, Window and Plugin are null until SetUp runs, and SetUp sets them even when
        /// enabled is false; Silverlight throws InvalidOperationException for these when the HTML
        /// bridge is disabled.
        /// </summary>
        public static HtmlDocument Document { get; private set; }
        public static HtmlElement Plugin { get; private set; }
        public static HtmlWindow Window { get; private set; }
        public static BrowserInformation BrowserInformation { get; } = new BrowserInformation();

        /// <summary>A host sets up the page around the plug-in's object element.</summary>
        internal static void SetUp(HtmlElement plugin, bool enabled)
        {
            Document = new HtmlDocument();
            Window = new HtmlWindow();
            Plugin = plugin;
            Document.Body.AppendChild(plugin);
            IsEnabled = enabled;
        }
    }

    public static class HttpUtility
    {
        public static string UrlEncode(string url) { return System.Web.HttpUtility.UrlEncode(url); }
        public static string UrlDecode(string url) { return System.Web.HttpUtility.UrlDecode(url); }
    }
}
