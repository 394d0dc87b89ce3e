using System.Collections.Generic;
using System.Xml.Linq;
using ZenvoVo.XmlSerializer;
using ZenvoVo.Utility;

namespace ZenvoVo.ComponentModel
{
    /// <summary>
    /// Base for named configuration sections, filled from XML or from key and value parameters.
    /// </summary>
    public abstract class ConfigurationSection
    {
        /// <summary>
        /// The name of configuration section.
        /// Should be unique.
        /// </summary>
        public abstract string Name { get; }

        protected internal virtual void DeserializeSection(XElement section)
        {
            XmlSerializer.XmlSerializer.Deserialize(section, GetType()).CopyAllProperties(this);
        }

        /// <summary>
        /// parse the parameters in an option.
        /// </summary>
        internal void ParseParameters(IDictionary<string, string> parameters)
        {
            foreach (var item in parameters)
            {
                SetParameter(item.Key, item.Value);
            }
        }

        /// <summary>
        /// setting the value of parameter.
        /// </summary>
        /// <param name="key">parameter.</param>
        /// <param name="value">Value of parameter.</param>
        protected abstract void SetParameter(string key, string value);
        
        /// <summary>
        /// The first section registered under a name wins; later duplicates are ignored silently.
        /// </summary>
        protected void RegisterSection()
        {
            if (!Configuration.Current.Sections.ContainsKey(Name))
            {
                Configuration.Current.Sections.Add(Name, this);
            }
        }
    }
}
