/*
 * Rebuilds objects from XElement trees by reflection, using the same element and attribute naming
 * rules that the serializing side of this partial class writes. Both public Deserialize overloads
 * go to GetObject, which chooses by type: a string takes the text, a type with Parse(string)
 * parses it, an enum is matched by name, a generic list goes through MakeGeneric, and other
 * classes are created and filled by the private Deserialize(ref ...). That method walks the public
 * properties, recurses into GetObject for child elements, and shares the static caches of set,
 * parse, add and get methods. When no branch can read an element, null is returned, and list and
 * property readers skip that null.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Collections;
using System.Reflection;
using System.Xml.Serialization;

namespace ZenvoVo.XmlSerializer
{
    public static partial class XmlSerializer
    {
        #region Deserialize

        /// <summary>
        /// 특정 요소로 입력된 값을 해당 타입으로 반환합니다.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="xe"></param>
        /// <returns></returns>
        public static T Deserialize<T>(this XElement xe)
        {
            // When nothing could be read, GetObject gives null, so for a value-type T this cast
            // throws instead of returning a default.
            return (T)Deserialize(xe, typeof(T));
        }

        /// <summary>
        /// 특정 값으로 입력된 값이 type에 입력되었을시 해당 타입으로 변환합니다.
        /// </summary>
        /// <param name="xe"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static object Deserialize(this XElement xe, Type type)
        {
            return GetObject(xe, type);
        }

        /// <summary>
        /// 해당 타입 및 요소가 입력되었을 경우의 처리방식에 대한 처리
        /// </summary>
        /// <param name="xe"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        private static object GetObject(XElement xe, Type type)
        {
            // A string comes first because it must keep its text as is, whatever the other
            // branches would do with it.
            if (type.Equals(typeof(string))) return xe.Value;

            // The lookup is cached per type. A type with a public static Parse(string), such as
            // int, double or DateTime, is read from the element's whole text.
            var mi = GetParseMethod(type);
            if (mi != null)
            {
                // Parse is static, so the first argument to Invoke is ignored. A text the method
                // cannot parse throws here.
                return mi.Invoke(type, new object[] { xe.Value });
            }

            // Enum text is tried in this order: the field name, then the XmlEnum name, then
            // Enum.Parse. So "Red" matches a field named Red before an XmlEnum alias named Red on
            // another field.
            if (type.IsEnum)
            {
                //EnumTyped - TryGetValueType
                var fi = type.GetField(xe.Value);
                if (fi != null) return fi.GetValue(null);

                //EnumTyped - TryGetEnumTypedMember
                var fis = type.GetFields();
                foreach (var f in fis)
                {
                    var attr = f.GetCustomAttributes(typeof(XmlEnumAttribute), true);
                    if (attr.Length > 0 && (attr[0] as XmlEnumAttribute).Name == xe.Value)
                    {
                        return f.GetValue(null);
                    }
                }

                // A flags combination or an undefined number is written as its text and parsed.
                long number;
                if (xe.Value.Contains(",") || long.TryParse(xe.Value, out number))
                    return Enum.Parse(type, xe.Value, false);
            }
            else if (type.IsGenericType)
            {
                // Any generic type comes here, not only lists. MakeGeneric returns null for a type
                // that is not an IList.
                return MakeGeneric(xe, type);
            }
            else
            {
                // An element with the type's XML name is read as the type. Otherwise XmlInclude
                // subtypes whose names match are tried, then an element inside another is read as
                // the declared type when it can be created; anything else returns null.
                if (GetXElementName(type) == xe.Name.LocalName)
                {
                    // This needs a public parameterless constructor. Without one, Activator
                    // throws, because this branch does not check for it as the later branch does.
                    var obj = Activator.CreateInstance(type);
                    Deserialize(ref obj, xe, type);
                    return obj;
                }
                // An XmlInclude subtype is read through the public overload, so its own name match
                // above creates the subtype, not the base type.
                var attrs = (XmlIncludeAttribute[])type.GetCustomAttributes(typeof(XmlIncludeAttribute), true);
                if (attrs != null)
                {
                    foreach (var attr in attrs)
                    {
                        var objTypeName = GetXElementName(attr.Type);
                        if (xe.Name.LocalName == objTypeName)
                        {
                            return Deserialize(xe, attr.Type);
                        }
                    }
                }
                // An element with no parent is a document root of the wrong name, so it is not
                // read as the type. An abstract type or one without a parameterless constructor
                // cannot be created here.
                if (xe.Parent != null && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null)
                {
                    var obj = Activator.CreateInstance(type);
                    Deserialize(ref obj, xe, type);
                    return obj;
                }
            }
            return null;
        }

        /// <summary>
        /// Generic형식에 맞춰 해당 타입에 맞는 List를 만듭니다.
        /// </summary>
        /// <param name="xe"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        private static object MakeGeneric(XElement xe, Type type)
        {
            // The element's children become the items. An element with no readable children gives
            // null, not an empty list, so the property keeps its constructor value.
            object obj = Activator.CreateInstance(type);
            var newColl = obj as IList;
            if (newColl == null)
                return null;
            // The item type comes from the Item indexer. For List<Foo> it is Foo, and each child
            // is read as Foo or as a matching XmlInclude subtype.
            var childType = type.GetProperty("Item").PropertyType;
            var collection = xe.Elements();
            foreach (var xeChild in collection)
            {
                var objItem = Deserialize(xeChild, childType);
                if (objItem != null)
                    newColl.Add(objItem);
            }
            if (newColl.Count == 0)
                obj = null;
            return obj;
        }

        /// <summary>
        /// Collection 클래스에 들어있는 Add메서드 입니다.
        /// Cache Dictionary에 있는 값을 참조하며 없는 경우 Dictionary에 기록하고 반환합니다.
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        private static MethodInfo GetAddMethod(Type type)
        {
            // Each reflected Add method is cached per collection type. A type with no Add caches
            // null, and that null is returned on every later call.
            MethodInfo mi;
            if (!_oDicAddMethodByType.TryGetValue(type, out mi))
            {
                mi = type.GetMethod("Add");
                _oDicAddMethodByType.Add(type, mi);
            }
            return mi;
        }

        /// <summary>
        /// XElement형태의 값을 deserialize시킵니다.
        /// </summary>
        /// <param name="model"></param>
        /// <param name="xe"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        private static bool Deserialize(ref object model, XElement xe, Type type)
        {
            // The result is true when at least one property was set from the element.
            bool notSet = true;
            var pis = type.GetProperties();
            foreach (var pi in pis)
            {
                string strName;
                object saveData = null;
                // Only a public setter is returned, so a property with a private setter falls to
                // the read-only branch below.
                var smi = GetSetMethod(pi);
                if (smi != null)
                {
                    switch (CheckXmlAttributes(pi))
                    {
                        case XmlAttributes.XmlIgnore:
                            continue;

                        case XmlAttributes.XmlAttribute:
                            strName = GetXAttributeName(pi);
                            // The attribute is looked for first on a child element named after the
                            // CLR type name and then on the element itself.
                            if (xe.Element(type.Name) != null)
                            {
                                saveData = xe.Element(type.Name).Attribute(strName);
                            }
                            else
                            {
                                saveData = xe.Attribute(strName);
                            }
                            var attr = saveData as XAttribute;
                            // A missing or empty attribute leaves the property as it was, so ""
                            // never reaches Parse.
                            if (saveData == null || string.IsNullOrEmpty(attr.Value)) continue;

                            if (pi.PropertyType == typeof(string))
                            {
                                saveData = attr.Value;
                            }
                            else
                            {
                                // A non-string type without Parse(string) cannot be read from an
                                // attribute and is skipped.
                                var mi = GetParseMethod(pi.PropertyType);
                                if (mi == null) continue;
                                saveData = mi.Invoke(pi.PropertyType, new object[] { attr.Value });
                            }

                            smi.Invoke(model, new object[] { saveData });
                            break;

                        case XmlAttributes.XmlArrayItem:
                            strName = GetXElementName(pi);
                            if (xe.Element(strName) == null) continue;

                            // A new collection is created and filled, then assigned through the
                            // setter below. This replaces any instance the constructor had made.
                            // An array is filled through a list and copied at the end.
                            saveData = Activator.CreateInstance(pi.PropertyType.IsArray ? typeof(List<object>) : pi.PropertyType);

                            // Items are gathered one attribute at a time. With attributes A then
                            // B, the children A, B, A give the order A, A, B, not the document
                            // order.
                            var arrItemAtts = (XmlArrayItemAttribute[])pi.GetCustomAttributes(typeof(XmlArrayItemAttribute), true);
                            if (arrItemAtts == null) continue;

                            // Add is looked up on the new collection's runtime type, so for an
                            // array it is the Add of List<object>.
                            var miAdd = GetAddMethod(saveData.GetType());
                            foreach (var att in arrItemAtts)
                            {
                                foreach (var xeChild in xe.Element(strName).Elements(att.ElementName))
                                {
                                    var objItem = Deserialize(xeChild, att.Type);
                                    if (objItem != null)
                                        miAdd.Invoke(saveData, new object[] { objItem });
                                }
                            }
                            if (pi.PropertyType.IsArray)
                            {
                                // The typed array has the gathered count. An item not of the
                                // element type makes the copy throw.
                                var array = Array.CreateInstance(pi.PropertyType.GetElementType(), ((IList)saveData).Count);
                                ((IList)saveData).CopyTo(array, 0);
                                saveData = array;
                            }

                            break;

                        case XmlAttributes.XmlElement:
                            strName = GetXElementName(pi);
                            var xc = xe.Element(strName);
                            if (xc != null)
                            {
                                // A child element that cannot be read gives null, and the property
                                // is then left unchanged.
                                saveData = Deserialize(xc, pi.PropertyType);
                            }
                            else
                            {
                                var attrs = (XmlIncludeAttribute[])pi.GetCustomAttributes(typeof(XmlIncludeAttribute), true);
                                if (attrs == null) continue;

                                // Every XmlInclude type is tried, and a later match overwrites an
                                // earlier one, so the last included type found wins.
                                foreach (var attr2 in attrs)
                                {
                                    strName = GetXElementName(attr2.Type);
                                    xc = xe.Element(strName);
                                    if (xc != null)
                                    {
                                        saveData = Deserialize(xc, attr2.Type);
                                    }
                                }
                            }
                            break;

                        default:
                            continue;
                    }
                    if (saveData != null)
                    {
                        // An indexer's setter takes two parameters. It is skipped without counting
                        // as set, because no index can be supplied.
                        if (smi.GetParameters().Length == 1)
                            smi.Invoke(model, new object[] { saveData });
                        else if (smi.GetParameters().Length == 2)
                            continue;

                        notSet = false;
                    }
                }
                else
                    if (CheckXmlAttributes(pi) != XmlAttributes.XmlIgnore)
                {
                    var gmi = GetGetMethod(pi);
                    if (gmi != null)
                    {
                        var getData = gmi.Invoke(model, null);
                        if (getData != null)
                        {
                            // A read-only property is treated as a collection when its type has a
                            // Count property. The items read are added to the collection that the
                            // getter gives.
                            var coll = pi.PropertyType.GetProperty("Count");
                            if (coll != null)
                            {
                                var el = xe.Element(GetXElementName(pi));
                                if (el != null)
                                {
                                    // Reading by the property type builds a separate list first.
                                    // Its items are then moved one by one into the collection the
                                    // getter returned, which keeps the owner's instance.
                                    var items = Deserialize(el, pi.PropertyType) as IEnumerable;
                                    if (items != null)
                                        foreach (var item in items)
                                            GetAddMethod(pi.PropertyType).Invoke(getData, new object[] { item });
                                    notSet = false;
                                }
                            }
                        }
                    }
                }
            }
            // notSet starts as true and is cleared only by a setter call or a filled read-only
            // collection.
            return !notSet;
        }
        #endregion
    }
}
