using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Xml.Serialization;

namespace ZenvoVo.XmlSerializer
{
    public static partial class XmlSerializer
    {
        #region Cache
        private static Dictionary<PropertyInfo, MethodInfo> _oDicGetMethodByProperty;
        private static Dictionary<Type, MethodInfo> _oDicAddMethodByType;
        private static Dictionary<Type, MethodInfo> _oDicParseMethodByType;
        private static Dictionary<PropertyInfo, MethodInfo> _oDicSetMethodByPropertyInfo;
        #endregion

        /// <summary>
        /// All four caches are plain Dictionaries with no locking, so concurrent serialization from
        /// several threads can corrupt them.
        /// </summary>
        static XmlSerializer()
        {
            _oDicGetMethodByProperty = new Dictionary<PropertyInfo, MethodInfo>();
            _oDicAddMethodByType = new Dictionary<Type, MethodInfo>();
            _oDicParseMethodByType = new Dictionary<Type, MethodInfo>();
            _oDicSetMethodByPropertyInfo = new Dictionary<PropertyInfo, MethodInfo>();
            // The format uses round-trip precision and offset. F digits drop trailing zeros and %K
            // writes nothing for an Unspecified kind.
            DateTimeStringFormat = "yyyy-MM-ddTHH:mm:ss.FFFFFFF%K";
            Encoding = System.Text.Encoding.UTF8;
        }

        /// <summary>
        /// DateTime 값을 문자열로 변환할 때 사용하는 형식입니다.
        /// </summary>
        public static string DateTimeStringFormat { get; set; }

        /// <summary>
        /// XML 변환에 사용하는 Encoding입니다.
        /// </summary>
        public static Encoding Encoding { get; set; }

        #region Helper
        /// <summary>
        /// 해당 타입의 Parse(string) 메서드를 구합니다.
        /// 캐시 Dictionary에 있는 경우 Dictionary를 참조합니다.
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        private static MethodInfo GetParseMethod(Type type)
        {
            MethodInfo mi;
            // Null results are cached too, so a type without Parse(string) is looked up only once
            // and afterwards yields null from the cache.
            if (!_oDicParseMethodByType.TryGetValue(type, out mi))
            {
                // Only a public method named Parse taking a single string qualifies. Whether a
                // type has one decides if it is treated as a scalar on both the serialize and the
                // deserialize side.
                mi = type.GetMethod("Parse", new Type[] { typeof(string) });
                _oDicParseMethodByType.Add(type, mi);
            }
            return mi;
        }

        /// <summary>
        /// PropertyInfo에 대한 Set메서드를 구합니다.
        /// 캐시 Dictionary에 있는 경우 Dictionary를 참조합니다.
        /// </summary>
        /// <param name="pi"></param>
        /// <returns></returns>
        private static MethodInfo GetSetMethod(PropertyInfo pi)
        {
            MethodInfo mi;
            if (!_oDicSetMethodByPropertyInfo.TryGetValue(pi, out mi))
            {
                // This returns only a public setter. A property whose setter is not public caches
                // null and falls into the getter-only branch when deserializing.
                mi = pi.GetSetMethod();
                _oDicSetMethodByPropertyInfo.Add(pi, mi);
            }
            return mi;
        }

        /// <summary>
        /// 항목의 타입에 맞는 XmlArrayItem 특성에 지정된 요소 이름을 반환합니다. 없으면 null을 반환합니다.
        /// </summary>
        /// <param name="mi"></param>
        /// <param name="itemType"></param>
        /// <returns></returns>
        private static string GetXArrayItemName(MemberInfo mi, Type itemType)
        {
            var atts = (XmlArrayItemAttribute[])mi.GetCustomAttributes(typeof(XmlArrayItemAttribute), true);
            // The attribute naming the item's type, or naming no type, gives the name. With none,
            // or with no ElementName, null is returned and the item keeps its type's name.
            foreach (var att in atts) if (att.Type == null || att.Type == itemType) return att.ElementName;
            return null;
        }

        /// <summary>
        /// XmlAttribute 특성에 지정된 특성 이름을 반환합니다. 없으면 멤버 이름을 반환합니다.
        /// </summary>
        /// <param name="mi"></param>
        /// <returns></returns>
        private static string GetXAttributeName(MemberInfo mi)
        {
            var atts = (XmlAttributeAttribute[])mi.GetCustomAttributes(typeof(XmlAttributeAttribute), true);
            // Only the first XmlAttribute is read. An empty AttributeName falls back to the member
            // name.
            if (atts.Length == 0 || string.IsNullOrEmpty(atts[0].AttributeName)) return mi.Name;
            return atts[0].AttributeName;
        }

        /// <summary>
        /// 열거형 값의 이름을 반환합니다. XmlEnum 특성이 있으면 그 이름을 사용합니다.
        /// </summary>
        /// <param name="targetEnum"></param>
        /// <returns></returns>
        private static string GetEnumName(object targetEnum)
        {
            var type = targetEnum.GetType();
            string name = targetEnum.ToString();
            // A flags combination or an undefined numeric value names no field and is written as
            // its text.
            var fi = type.GetField(name);
            if (fi == null) return name;
            var atts = fi.GetCustomAttributes(typeof(XmlEnumAttribute), true);
            if (atts.Length != 0)
            {
                name = (atts[0] as XmlEnumAttribute).Name;
            }
            return name;
        }

        /// <summary>
        /// 멤버에 대응되는 XML 요소 이름을 반환합니다.
        /// XmlRoot, XmlElement, XmlArray 특성 순으로 참조하며 Generic 형식은 항목 이름에 "s"를 붙입니다.
        /// </summary>
        /// <param name="mi"></param>
        /// <returns></returns>
        private static string GetXElementName(MemberInfo mi)
        {
            // The precedence here is XmlRoot, then XmlElement, then XmlArray. When one of these is
            // present without a name, its null ElementName is returned as is.
            var rootAtts = (XmlRootAttribute[])mi.GetCustomAttributes(typeof(XmlRootAttribute), true);
            if (rootAtts.Length != 0 && rootAtts[0] != null) return rootAtts[0].ElementName;

            var elementAtts = (XmlElementAttribute[])mi.GetCustomAttributes(typeof(XmlElementAttribute), true);
            if (elementAtts.Length != 0 && elementAtts[0] != null) return elementAtts[0].ElementName;

            var arrayAtts = (XmlArrayAttribute[])mi.GetCustomAttributes(typeof(XmlArrayAttribute), true);
            if (arrayAtts.Length != 0 && arrayAtts[0] != null) return arrayAtts[0].ElementName;

            // A generic type with no naming attribute is named after its item type plus "s", for
            // example a List of Foo becomes "Foos". Without an "Item" indexer the first type
            // argument is the item type.
            if (mi is Type && (mi as Type).IsGenericType)
            {
                mi = (mi as Type).GetProperty("Item")?.PropertyType ?? (mi as Type).GetGenericArguments()[0];
                return GetXElementName(mi) + "s";
            }
            return mi.Name;
        }

        /// <summary>
        /// 멤버에 지정된 XML 특성의 종류를 반환합니다.
        /// </summary>
        /// <param name="memberInfo"></param>
        /// <returns></returns>
        private static XmlAttributes CheckXmlAttributes(MemberInfo memberInfo)
        {
            // The checks run in a fixed order, so XmlIgnore wins over XmlAttribute, and
            // XmlAttribute wins over XmlArrayItem. A member with none of them is treated as an
            // element.
            if (memberInfo.GetCustomAttributes(typeof(XmlIgnoreAttribute), true).Length != 0)
                return XmlAttributes.XmlIgnore;
            if (memberInfo.GetCustomAttributes(typeof(XmlAttributeAttribute), true).Length != 0)
                return XmlAttributes.XmlAttribute;
            if (memberInfo.GetCustomAttributes(typeof(XmlArrayItemAttribute), true).Length != 0)
                return XmlAttributes.XmlArrayItem;
            return XmlAttributes.XmlElement;
        }
        #endregion
    }
}
