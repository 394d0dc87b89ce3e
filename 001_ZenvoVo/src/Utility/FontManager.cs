/*
 * Loads font files by URL and applies them to TextBlock and TextBox elements through the
 * FontSource attached property. Setting that property through SetFontSource either applies an
 * already loaded font to the element's subtree, or records the element under the URL and starts a
 * WebClient download. While a download runs, the dictionary holds null for its URL. When it
 * finishes, the font is stored, becomes the default if none was set yet, and is applied to every
 * element waiting on that URL. Elements not yet in the visual tree are parked until their first
 * LayoutUpdated and then walked again.
 */
using System.Windows;
using System.Collections.Generic;
using System.Net;
using System;
using ZenvoVo.Controls;
using System.Windows.Controls;
using System.Windows.Media;
using System.Linq;

namespace ZenvoVo.Utility
{
    public class FontManager
    {
        /// <summary>
        /// The single instance, created by the static constructor; SetFontSource routes all
        /// registration through it.
        /// </summary>
        private static readonly FontManager _current;
        private string _defaultFontUrl = "";

        /// <summary>
        /// The change callback is empty, so loading and applying happen only inside SetFontSource;
        /// a plain SetValue only stores the string.
        /// </summary>
        public static readonly DependencyProperty FontSourceProperty = DependencyProperty.RegisterAttached("FontSource", typeof(string), typeof(FontManager), new PropertyMetadata(OnFontSourcePropertyChanged));

        /// <summary>
        /// Maps a URL to its loaded FontSource; a key whose value is null means its download is
        /// still running.
        /// </summary>
        private Dictionary<string, FontSource> _dictionary;

        /// <summary>
        /// Elements waiting for a URL's download, keyed by URL; a list is removed once its font is
        /// applied or the download fails.
        /// </summary>
        private Dictionary<string, List<DependencyObject>> _registeredObjects = new Dictionary<string, List<DependencyObject>>();

        /// <summary>
        /// Elements with no visual parent yet, mapped to the URL to apply on their first layout
        /// pass.
        /// </summary>
        private Dictionary<FrameworkElement, string> _unsettedObjects = new Dictionary<FrameworkElement, string>();

        static FontManager()
        {
            _current = new FontManager();
        }

        private FontManager()
        {
            FontSourceDictionary = new Dictionary<string, FontSource>();
        }

        public static FontManager Current
        {
            get { return _current; }
        }

        private static void OnFontSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {}
        public static string GetFontSource(DependencyObject element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            return (string)element.GetValue(FontSourceProperty);
        }

        public static void SetFontSource(DependencyObject element, string value)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            element.SetValue(FontSourceProperty, value);
            Current.RegisterOrSetFontSourceUrl(element, value);
        }

        private void RegisterOrSetFontSourceUrl(DependencyObject target, string fontSourceUrl)
        {
            if (string.IsNullOrEmpty(fontSourceUrl))
            {
                fontSourceUrl = DefaultFontUrl;
            }

            // Only a finished download counts here; for a URL still loading, the target is
            // registered and AddFontSource finds the key and starts no second download.
            if (IsExists(fontSourceUrl))
            {
                SetFontSourceToAllChildren(target, fontSourceUrl);
                return;
            }
            AddRegisteredObject(fontSourceUrl, target);

            // With no URL and no default, the target stays registered under the empty key and no
            // download starts; the DefaultFontUrl setter later moves it to the first font that
            // loads.
            if (!string.IsNullOrEmpty(fontSourceUrl))
            {
                AddFontSource(fontSourceUrl);
            }
        }

        private string DefaultFontUrl
        {
            get { return _defaultFontUrl; }
            set
            { 
                // When the first default arrives, entries parked under "" are moved to the real
                // URL. Existing entries for that URL are kept and the parked ones join them.
                if (_defaultFontUrl == "" && value != "")   /*if _defaultFontUrl has not been setted but now it's gonna be setted.*/
                {
                    FontSource source = null;
                    if (FontSourceDictionary.TryGetValue("", out source))
                    {
                        FontSourceDictionary.Remove("");
                        if (!FontSourceDictionary.ContainsKey(value))
                        {
                            FontSourceDictionary.Add(value, source);
                        }
                    }
                    List<DependencyObject> list = null;
                    if (_registeredObjects.TryGetValue("", out list))
                    {
                        _registeredObjects.Remove("");
                        if (!_registeredObjects.ContainsKey(value))
                        {
                            _registeredObjects.Add(value, list);
                        }
                        else
                        {
                            _registeredObjects[value].AddRange(list);
                        }
                    }
                    // Parked layout entries waiting on "" are pointed at the new default too;
                    // ToList copies them first because the loop writes to the same dictionary.
                    var collection = _unsettedObjects.Where(o => o.Value.Equals("")).ToList();
                    foreach (var item in collection)
                    {
                        _unsettedObjects[item.Key] = value;
                    }
                }
                _defaultFontUrl = value; 
            }
        }

        public Dictionary<string, FontSource> FontSourceDictionary
        {
            get { return _dictionary; }
            private set { _dictionary = value; }
        }

        /// <summary>
        /// False both for an unknown URL and for one whose download is still running.
        /// </summary>
        public bool IsExists(string fontSourceUrl)
        {
            if (FontSourceDictionary.ContainsKey(fontSourceUrl))
            {
                if (FontSourceDictionary[fontSourceUrl] == null)
                {
                    return false;
                }
                return true;
            }
            
            return false;
        }

        public void AddFontSource(string fontSourceUrl)
        {
            AddFontSource(new Uri(fontSourceUrl, UriKind.RelativeOrAbsolute));
        }
        public void AddFontSource(Uri uri)
        {
            string key = uri.OriginalString;
            if (!FontSourceDictionary.ContainsKey(key))
            {
                // The null placeholder marks the URL as loading, so later calls for it add targets
                // instead of downloading again; the key also travels as user state so the
                // completion handler knows which URL finished.
                FontSourceDictionary.Add(key, null);
                WebClient wc = new WebClient();
                wc.OpenReadCompleted += wc_OpenReadCompleted;
                wc.OpenReadAsync(uri, key);
            }
        }

        /// <summary>
        /// On failure both the placeholder and the waiting list are removed, so a later
        /// SetFontSource for that URL starts a new download.
        /// </summary>
        private void wc_OpenReadCompleted(object sender, OpenReadCompletedEventArgs e)
        {
            string fontSourceUrl = e.UserState.ToString();
            if (e.Error == null)
            {
                FontSourceDictionary[fontSourceUrl] = new FontSource(e.Result);

                if (string.IsNullOrEmpty(DefaultFontUrl))
                {
                    // Set before the targets are served, because the setter moves targets parked
                    // under "" into this URL's list. Example: an element set with "" before any
                    // font loads waits under ""; when "a.ttf" completes first, it moves to "a.ttf"
                    // and receives that font in the next call.
                    DefaultFontUrl = fontSourceUrl;
                }
                SetFontToRegisteredTarget(fontSourceUrl);
            }
            else
            {
                FontSourceDictionary.Remove(fontSourceUrl);
                _registeredObjects.Remove(fontSourceUrl);
            }
        }

        private void SetFontToRegisteredTarget(string fontSourceUrl)
        {
            if (!_registeredObjects.ContainsKey(fontSourceUrl))
            {
                return;
            }
            foreach (var item in _registeredObjects[fontSourceUrl])
            {
                SetFontSourceToAllChildren(item, fontSourceUrl);
            }
            // The list is used once; elements set later for this URL are served directly because
            // IsExists is then true.
            _registeredObjects.Remove(fontSourceUrl);
        }


        private void SetFontSourceToAllChildren(DependencyObject element, string fontSourceUrl)
        {
            if (element == null)
            {
                return;
            }

            // The URL is passed as user state, and SetFontSourceCallback reads it back for each
            // element visited.
            HFVisualTreeHelper.Traversal(element, SetFontSourceCallback, fontSourceUrl);
        }

        private void SetFontSourceCallback(VisualTraversalCallbackArgs e)
        {
            if (e.UserState==null)
            {
                return;
            }
            SetFontSourceUrl(e.Element, e.UserState.ToString());
        }

        private void SetFontSourceUrl(DependencyObject target, string fontSourceUrl)
        {
            if (string.IsNullOrEmpty(fontSourceUrl))
            {
                fontSourceUrl = DefaultFontUrl;
            }
            if (string.IsNullOrEmpty(fontSourceUrl) || !(target is FrameworkElement))
            {
                return;
            }
            // Only a URL known to the dictionary is applied; an unknown one is ignored here and
            // not downloaded.
            if (!FontSourceDictionary.ContainsKey(fontSourceUrl))
            {
                return;
            }
            // Only TextBlock and TextBox receive the font; other elements are passed by, or
            // retried after layout when they have no visual parent yet.
            if (target is TextBlock)
            {
                TextBlock txb = target as TextBlock;
                if (CanSetFontSource(txb, fontSourceUrl))
                {
                    txb.FontSource = FontSourceDictionary[fontSourceUrl];
                }
            }
            else if (target is TextBox)
            {
                TextBox txb = target as TextBox;
                if (CanSetFontSource(txb, fontSourceUrl))
                {
                    txb.FontSource = FontSourceDictionary[fontSourceUrl];
                }
            }
            else if (VisualTreeHelper.GetParent(target) == null && target is FrameworkElement) /*target has not applied template.*/
            {
                // Parks the element with this URL and hooks LayoutUpdated, after which
                // OnLayoutUpdate walks its subtree again with the parked URL.
                AddUnsettedObject(fontSourceUrl, target as FrameworkElement);
                // Each handler removes itself on the first layout pass.
                EventHandler handler = null;
                handler = (s, e) => { (target as FrameworkElement).LayoutUpdated -= handler; OnLayoutUpdate(target); };
                (target as FrameworkElement).LayoutUpdated += handler;
            }
        }

        /// <summary>
        /// Looks up the URL recorded for the element, walks its subtree with it and removes the
        /// entry; an element with no entry is left alone.
        /// </summary>
        private void OnLayoutUpdate(DependencyObject sender)
        {
            FrameworkElement target = sender as FrameworkElement;
            string id = "";
            if (_unsettedObjects.TryGetValue(target, out id))
            {
                SetFontSourceToAllChildren(target, id);
                _unsettedObjects.Remove(target);
                target = null;
            }
        }

        /// <summary>
        /// A TextBlock is skipped when its own FontSource names another URL, or when its FontFamily
        /// source contains '#'. Example: a panel set to "a.ttf" holding a TextBlock set to "b.ttf"
        /// leaves that TextBlock for "b.ttf".
        /// </summary>
        private bool CanSetFontSource(TextBlock element, string key)
        {
            if (!IsValidKey(element, key))
            {
                return false;
            }
            if (element.FontFamily.Source.Contains("#"))
            {
                return false;
            }

            return true;

        }
        /// <summary>
        /// Same rules as the TextBlock overload.
        /// </summary>
        private bool CanSetFontSource(TextBox element, string key)
        {
            if (!IsValidKey(element, key))
            {
                return false;
            }
            if (element.FontFamily.Source.Contains("#"))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// True when the element has no FontSource of its own or names this same key.
        /// </summary>
        private bool IsValidKey(DependencyObject element, string key)
        {
            string id = GetFontSource(element);
            if (!string.IsNullOrEmpty(id) && id != key)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Creates the list for the first target of a URL; the same target can be added more than
        /// once.
        /// </summary>
        private void AddRegisteredObject(string fontSourceUrl, DependencyObject target)
        {
            if (!_registeredObjects.ContainsKey(fontSourceUrl))
            {
                _registeredObjects.Add(fontSourceUrl, new List<DependencyObject>());
            }
            _registeredObjects[fontSourceUrl].Add(target);
        }

        /// <summary>
        /// Keeps the first URL recorded for an element; a later call for the same element changes
        /// nothing.
        /// </summary>
        private void AddUnsettedObject(string fontSourceUrl, FrameworkElement target)
        {
            if (!_unsettedObjects.ContainsKey(target))
            {
                _unsettedObjects.Add(target, fontSourceUrl);
            }
        }
        
    }
}
