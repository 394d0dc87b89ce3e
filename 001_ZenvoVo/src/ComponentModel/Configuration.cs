/*
 * Loads one XML configuration file for the application and feeds its elements to the
 * ConfigurationSection objects held in Sections. Setting InitParameters starts the load. The
 * file's location comes from the ConfigUrl init parameter, or else it sits next to the host
 * package, and it is downloaded asynchronously. Each child element of the XML root is stored in
 * SectionsSource under its local name, and then IsLoaded is set and LoadCompleted is raised.
 * Sections added or replaced in Sections after that point are deserialized from the stored element
 * with the same key and are given the init parameters.
 */
using System;
using System.Collections.Generic;
using ZenvoVo;
using ZenvoVo.Collections;
using System.Xml.Linq;
using System.Net;
using System.Collections.Specialized;
using System.Collections;
using System.Windows;

namespace ZenvoVo.ComponentModel
{
    public class Configuration
    {
        private static Configuration _current = null;
        private readonly string ConfigUrlName = "ConfigUrl";
        private readonly string DefaultSilverlightConfigFile = "SilverlightConfig.xml";

        /// <summary>
        /// The constructor is private, so Current is the only way to get an instance. The
        /// CollectionChanged hook set up here is what drives section deserialization.
        /// </summary>
        private Configuration()
        {
            Sections = new ObservableDictionary<string, ConfigurationSection>();
            Sections.CollectionChanged += Sections_CollectionChanged;
            SectionsSource = new Dictionary<string, XElement>();
            SilverlightConfigFile = DefaultSilverlightConfigFile;
        }

        public static Configuration Current
        {
            get
            {
                if (_current == null)
                {
                    _current = new Configuration();
                }
                return _current;
            }
        }

        public string SilverlightConfigFile
        {
            get;
            private set;
        }

        public event EventHandler LoadCompleted;

        public bool IsLoaded { get; set; }
        
        internal Dictionary<string, XElement> SectionsSource
        {
            get;
            set;
        }

        public ObservableDictionary<string, ConfigurationSection> Sections
        {
            get;
            private set;
        }

        #region special

        private IDictionary<string, string> _initParameters;
        public IDictionary<string, string> InitParameters
        {
            get { return this._initParameters; }
            set
            {
                this._initParameters = value;
                // Every assignment starts a new load, even when the same dictionary is assigned
                // again.
                BeginLoad();
            }
        }
        private void BeginLoad()
        {
            Uri uri = Application.Current.Host.Source;
            string link = uri.ToString();
            // When the host URI doesn't start with http, the download is skipped: the load is
            // reported complete with SectionsSource left empty.
            if (link.StartsWith("http") == false)
            {
                FireLoadCompleted();
                return;
            }
            if (InitParameters.ContainsKey(ConfigUrlName))
            {
                SilverlightConfigFile = InitParameters[ConfigUrlName];
            }
            else
            {
                SilverlightConfigFile = DefaultSilverlightConfigFile;
                // Without ConfigUrl, the last path segment of the host URI is swapped for the
                // default file name, e.g. .../bin/App.xap becomes .../bin/SilverlightConfig.xml.
                int index = link.LastIndexOf("/");
                if (index >= 0)
                {
                    link = link.Substring(0, index);
                }

                if (SilverlightConfigFile.StartsWith("/"))
                {
                    SilverlightConfigFile = SilverlightConfigFile.Substring(1);
                }
                SilverlightConfigFile = string.Format("{0}/{1}", link, SilverlightConfigFile);
            }
            // RelativeOrAbsolute lets a ConfigUrl value be either a relative or an absolute URI.
            Uri url = new Uri(SilverlightConfigFile, UriKind.RelativeOrAbsolute);
            WebClient wc = new WebClient();
            wc.DownloadStringCompleted += wc_DownloadStringCompleted;
            wc.DownloadStringAsync(url);
            
        }

        void wc_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            // On a download error nothing is stored, but the load is still marked complete below.
            // When element names repeat, the last one wins. If Parse throws on bad XML,
            // LoadCompleted is not raised.
            if (e.Error == null)
            {
                XDocument xdoc = XDocument.Parse(e.Result);
                foreach (var item in xdoc.Root.Elements())
                {
                    SectionsSource[item.Name.LocalName] = item;
                }
            }
            FireLoadCompleted();
        }

        private void FireLoadCompleted()
        {
            IsLoaded = true;
            if (LoadCompleted != null)
            {
                LoadCompleted(this, EventArgs.Empty);
            }
        }

        private void Sections_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Sections added before the load completes are ignored here, and this class never
            // revisits them later.
            if (IsLoaded == false)
            {
                return;
            }

            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                case NotifyCollectionChangedAction.Replace:
                    DeserializeSections(e.NewItems);
                    break;
            }

        }

        private void DeserializeSections(IEnumerable sections)
        {
            foreach (var item in sections)
            {
                // NewItems must hold key/value pairs. A section with no stored element for its key
                // still gets ParseParameters with InitParameters.
                KeyValuePair<string, ConfigurationSection> section = (KeyValuePair<string, ConfigurationSection>)item;
                if (SectionsSource.ContainsKey(section.Key))
                {
                    section.Value.DeserializeSection(SectionsSource[section.Key]);
                }
                section.Value.ParseParameters(InitParameters);
            }
        }
        #endregion
    }
}
