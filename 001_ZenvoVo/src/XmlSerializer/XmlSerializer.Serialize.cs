using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.Reflection;
using System.Xml.Serialization;
using System.Xml;
using System.IO;
using System.Collections;

namespace ZenvoVo.XmlSerializer
{
    public static partial class XmlSerializer
    {
         #region Serialize
        /// <summary>
        /// 해당 객체를 XML형태로 변환합니다.
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        public static string SerializeToXml(this object target)
        {
            return SerializeToXml(target, "");
        }
        /// <summary>
        /// 해당 객체를 XML형태로 변환합니다. 원하는 이름의 루트를 만드는 경우 rootName을 추가해주세요.
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        public static string SerializeToXml(this object target, string rootName)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                // The writer is never disposed separately, so closing the XmlWriter is what
                // flushes it into the stream before the rewind below.
                StreamWriter sw = new StreamWriter(ms, Encoding);
                XmlWriterSettings settings = new XmlWriterSettings()
                {
                    Encoding = Encoding,
                    Indent = true
                };

                using (var writer = XmlWriter.Create(sw, settings))
                {
                    // A null target gives no element, and the result is then an empty string.
                    XElement xe = GetXElement(target, rootName);
                    if (xe != null)
                    {
                        xe.WriteTo(writer);
                    }
                }

                string str;
                using (StreamReader sr = new StreamReader(ms, Encoding))
                {
                    // The stream must be rewound after writing or ReadToEnd returns nothing. The
                    // text still begins with the encoding's byte-order mark if the writer emitted
                    // one.
                    ms.Position = 0;
                    str = sr.ReadToEnd();
                    sr.Close();
                }
                return str;
            }
        }

        /// <summary>
        /// 해당 타입에 대한 XML객체를 만들어 반환합니다.
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        private static XElement GetXElement(object target)
        {
            return GetXElement(target, "");
        }

        /// <summary>
        /// 해당 타입에 대응되는 XML객체를 만들여 반환합니다.
        /// </summary>
        /// <param name="target"></param>
        /// <param name="elementName"></param>
        /// <returns></returns>
        private static XElement GetXElement(object target, string elementName)
        {
            if (target == null) return null;
            // Without an explicit name, the element is named from the runtime type, not from the
            // declared member type.
            if (string.IsNullOrEmpty(elementName)) elementName = GetXElementName(target.GetType());
            return new XElement(elementName, GetContents(target));
        }

        /// <summary>
        /// 값의 타입에 따른 Contents를 반환합니다.
        /// </summary>
        /// <param name="addValue"></param>
        /// <returns></returns>
        private static object GetContents(object addValue)
        {
            if (addValue is string) return addValue;

            var type = addValue.GetType();
            // Any type with a public Parse(string) is written as its ToString text. DateTime alone
            // uses DateTimeStringFormat so it can be parsed back.
            if (GetParseMethod(type) != null)
            {
                if (addValue is DateTime)
                {
                    return ((DateTime)addValue).ToString(DateTimeStringFormat);
                }
                return addValue.ToString();
            }

            //EnumTyped
            if (type.IsEnum) return GetEnumName(addValue);

            if (type.IsGenericType && addValue is IEnumerable)
            {
                var arrItemAtts = (XmlArrayItemAttribute[])type.GetCustomAttributes(typeof(XmlArrayItemAttribute), true);
                if (arrItemAtts.Length == 0)
                {
                    return GetGenericXElementItems(addValue);
                }
                else
                {
                    // Only the first XmlArrayItem attribute on the type is used, because the loop
                    // returns on its first pass.
                    foreach (var att in arrItemAtts)
                    {
                        return GetGenericItems(addValue, att.ElementName, att.Type);
                    }
                }
            }
            else
            {
                var collection = new List<object>();

                var pis = type.GetProperties();
                foreach (var pi in pis)
                {
                    var getMethod = GetGetMethod(pi);
                    object value = null;
                    // Properties reflected from System.RuntimeType, properties of type
                    // ResourceDictionary and properties without a public getter are skipped so
                    // that reflection objects and resource trees are not walked.
                    if (pi.ReflectedType.FullName != "System.RuntimeType" && getMethod != null)
                    {
                        if(pi.PropertyType.FullName != "System.Windows.ResourceDictionary")
                        {
                            // A getter with parameters marks an indexer, and its items are
                            // gathered through Count and integer indexes instead of being invoked
                            // directly.
                            int count = getMethod.GetParameters().Length;
                            switch (count)
                            {
                                case 0:
                                    value = getMethod.Invoke(addValue, null);
                                    break;
                                default:
                                    value = GetSealedCollection(addValue, getMethod);
                                    break;
                            }
                            if (value != null)
                            {
                                switch (CheckXmlAttributes(pi))
                                {
                                    case XmlAttributes.XmlIgnore:
                                        continue;
                                    case XmlAttributes.XmlAttribute:
                                        string name = GetXAttributeName(pi);
                                        var xa = new XAttribute(name, GetContents(value));
                                        collection.Add(xa);
                                        continue;
                                    case XmlAttributes.XmlElement:
                                    case XmlAttributes.XmlArrayItem:
                                        name = GetXElementName(pi);
                                        // A writable property is always written as an element of
                                        // its contents. A read-only property is written only when
                                        // it is a non-string class implementing IEnumerable,
                                        // because other read-only values could not be set back.
                                        // An indexer's value is already its item elements.
                                        if (pi.CanWrite)
                                        {
                                            // The items of an XmlArrayItem member are written
                                            // under the names that its attributes give.
                                            value = count != 0 ? value : CheckXmlAttributes(pi) != XmlAttributes.XmlArrayItem ? GetContents(value)
                                                : ((IEnumerable)value).Cast<object>().Where(item => item != null).Select(item => GetXElement(item, GetXArrayItemName(pi, item.GetType()))).ToArray();
                                            var xe = new XElement(name, value);
                                            collection.Add(xe);
                                        }
                                        else if (value == null || (!(value is string) && pi.PropertyType.IsClass))
                                        {
                                            if (pi.PropertyType.GetInterface("IEnumerable", false) != null || pi.PropertyType.Name == "IEnumerable")
                                            {
                                                value = count != 0 ? value : GetGenericXElementItems(value);
                                                var xe = new XElement(name, value);
                                                collection.Add(xe);
                                            }
                                        }
                                        continue;
                                }
                            }
                        }
                    }
                }
                // Values that are null are left out entirely, so a null property produces neither
                // an element nor an attribute.
                return collection.ToArray();
            }

            // This is reached only for a generic type, when its first XmlArrayItem attribute names
            // a type that does not match the item type.
            return null;
        }

        /// <summary>
        /// PropertyInfo에 대한 Get메서드를 구합니다.
        /// 캐시 Dictionary에 있는 경우 Dictionary를 참조합니다.
        /// </summary>
        /// <param name="pi"></param>
        /// <returns></returns>
        private static MethodInfo GetGetMethod(PropertyInfo pi)
        {
            MethodInfo mi;
            if (!_oDicGetMethodByProperty.TryGetValue(pi, out mi))
            {
                // GetGetMethod returns only public getters, so a property with a non-public getter
                // caches null, and such a property is not written.
                mi = pi.GetGetMethod();
                _oDicGetMethodByProperty.Add(pi, mi);
            }

            return mi;
        }

        /// <summary>
        /// Generic형태의 개체의 요소를 XElement형태로 반환합니다.
        /// </summary>
        /// <param name="target"></param>
        /// <param name="itemName"></param>
        /// <returns></returns>
        private static object[] GetGenericItems(object target, string itemName, Type itemType)
        {
            var collection = new List<object>();

            // This null check comes after the list is allocated, but a null target still returns
            // null and not an empty array.
            if (target == null) return null;

            var colType = target.GetType().GetProperty("Item")?.PropertyType;
            if (itemType != null)
            {
                // When the attribute names a type, it must equal the indexer's type exactly. A
                // subtype or base type does not count as a match.
                if (colType != itemType) return null;
            }

            var ies = target as IEnumerable;
            foreach (var item in ies)
            {
                var xe = GetXElement(item, itemName);
                if (xe != null)
                    collection.Add(xe);
            }
            return collection.ToArray();
        }

        /// <summary>
        /// 제네릭 형식의 Collection객체를 XElement로 반환합니다.
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        private static object[] GetGenericXElementItems(object target)
        {
            return GetGenericItems(target, "", null);
        }
        /// <summary>
        /// 인덱스로 데이터를 참조할 수 있는 객체의 데이터를 XML에 추가합니다.
        /// </summary>
        /// <param name="target"></param>
        /// <param name="getMethod"></param>
        /// <returns></returns>
        private static object GetSealedCollection(object target, MethodInfo getMethod)
        {
            var collection = new List<object>();
            var type = getMethod.GetParameters()[0].ParameterType;
            if (type == typeof(int))
            {
                // The item count comes from the owning object's Count member, not from the
                // indexer. Without a Count member the count stays 0, and an empty array is
                // returned.
                var countInfos = target.GetType().GetMember("Count");

                int count = 0;
                if (countInfos.Length != 0)
                {
                    // This assumes the first member named Count is a property. If it is a field or
                    // method, the cast gives null, and GetGetMethod then throws.
                    count = (int)GetGetMethod(countInfos[0] as PropertyInfo).Invoke(target, null);
                }
                for (int i = 0; i < count; i++)
                {
                    var item = getMethod.Invoke(target, new object[] { i });
                    if (item != null)
                    {
                        var xe = GetXElement(item);
                        if (xe != null)
                            collection.Add(xe);
                    }
                }
            }
            return collection.ToArray();
        }
        #endregion
    }
}
