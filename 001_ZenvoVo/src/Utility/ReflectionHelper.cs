/*
 * Copies objects and their property values by reflection. Clone builds a new instance through a
 * public parameterless constructor and fills it either item by item through CopyAllGenericItems,
 * for types implementing IEnumerable, or property by property through CopyAllProperties. Both of
 * these call Clone on nested values, so copying recurses through the object graph. The two
 * same-name helpers copy values between objects of possibly different types by reference, without
 * cloning.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace ZenvoVo.Utility
{
    public static class ReflectionHelper
    {
        /// <summary>
        /// 复制一个对象，泛型包解
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="source"></param>
        /// <returns></returns>
        public static T Clone<T>(this object source)
        {
            // A null result cast to a value type T throws, and a result of another type throws
            // InvalidCastException.
            return (T)Clone(source);
        }

        /// <summary>
        /// 复制一个对象
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static object Clone(this object source)
        {
            if (source == null) return null;
            // An empty type array finds only a public parameterless instance constructor.
            ConstructorInfo constructor = source.GetType().GetConstructor(new Type[] { });  //默认构造函数
            if (constructor == null)
            {
                // The same instance comes back, not a copy; strings, which have no such
                // constructor, end up here.
                return source;
            }
            else
            {
                object target = constructor.Invoke(null);
                // Searching by the simple name IEnumerable finds the non-generic interface, which
                // generic collections also implement.
                if (source.GetType().GetInterface("IEnumerable", false) != null)
                {
                    CopyAllGenericItems(source,target);
                }
                else
                {
                    CopyAllProperties(source, target);
                }

                return target;
            }
        }

        /// <summary>
        /// 拷贝类型所有可读、可写属性
        /// </summary>
        /// <param name="source"></param>
        /// <param name="target"></param>
        public static void CopyAllProperties(this object source, object target)
        {
            // Copies only between objects of exactly the same runtime type; otherwise nothing
            // happens.
            if (source == null || target == null || source.GetType() != target.GetType()) return;
            PropertyInfo[] propertyInfos = source.GetType().GetProperties();
            foreach (PropertyInfo property in propertyInfos)
            {
                object value1 = property.GetValue(source, null);
                object value2 = property.GetValue(target, null);
                // A null source value never overwrites the target, and values that are already
                // equal are skipped.
                if (value1 == null || value1.Equals(value2)) continue;
                // An exception on one property is swallowed and the loop goes on to the next.
                try
                {
                    if (property.CanWrite)
                    {
                        // Writable reference-typed properties other than strings, Style and
                        // Template receive a clone, which can be the source's own instance when
                        // Clone cannot construct a new one.
                        if (property.PropertyType.IsClass && value1.GetType() != typeof(string)
                            && property.Name != "Style" && property.Name != "Template")
                        {
                            value2 = Clone(value1);
                            if (value2 != null)
                            {
                                property.SetValue(target, value2, null);
                            }
                        }
                        else
                        {
                            // This branch gets value-typed, interface-typed, Style and Template
                            // properties and string values; those with an enumerable declared type
                            // are skipped unless the value is a string.
                            if (property.PropertyType.GetInterface("IEnumerable", false) != null || property.PropertyType.Name == "IEnumerable")
                            {
                                // IEnumerable
                                if (value1.GetType() != typeof(string)) continue;
                            }

                            if (property.Name == "Name") continue; // 否则名字相同会重复报错
                            property.SetValue(target, value1, null);
                        }
                    }
                    else
                    {
                        if (value1 != null && (value1 is string || !property.PropertyType.IsClass)) continue;
                        // For read-only properties, collections are refilled in place and other
                        // objects get their properties copied into the target's existing instance.
                        if (property.PropertyType.GetInterface("IEnumerable", false) != null || property.PropertyType.Name == "IEnumerable")
                        {
                            // IEnumerable
                            CopyAllGenericItems(value1, value2);
                        }
                        else if (value1 != null && value2 != null && !value1.Equals(value2))
                        {
                            // IList, IDictionary, not IEnumerable
                            CopyAllProperties(value1, value2);
                        }
                    }
                }
                catch (Exception)
                {

                }
            }
        }

        /// <summary>
        /// 将数组、List，HashTable等类型里所有的项复制过去
        /// </summary>
        /// <param name="source"></param>
        /// <param name="target"></param>
        public static void CopyAllGenericItems(this object source, object target)
        {
            //Silverlight 寻找匹配的方法比较严格，如果反射调用方法输入参数更匹配的方法会找不到
            MethodInfo method = target.GetType().GetMethod("Add");
            // A target without a public Add method is left unchanged.
            if (method == null) return;
            MethodInfo clearMethod = target.GetType().GetMethod("Clear");
            if (clearMethod != null)
            {
                // Clearing first leaves the target holding only the source items.
                clearMethod.Invoke(target, null);
            }
            if (method.GetParameters().Length == 1)
            {
                IEnumerable enumerable = source as IEnumerable;
                foreach (object item in enumerable)
                {
                    // Each item is cloned before it is added, and null items stay null.
                    method.Invoke(target, new object[] { item.Clone() });
                }
            }
            else if (method.GetParameters().Length == 2)
            {
                // A two-argument Add needs the source to be an IDictionary, and its keys and
                // values are added without cloning.
                IDictionary dict = source as IDictionary;
                if (dict == null) return;
                foreach (DictionaryEntry item in dict)
                {
                    method.Invoke(target, new object[] { item.Key, item.Value });
                }
            }
        }
        /// <summary>
        /// 拷贝所有字段或者特定类型字段所有可读、可写属性
        /// </summary>
        /// <param name="source"></param>
        /// <param name="target"></param>
        /// <param name="propertySourceType"></param>
        public static void CopyAllSameNameProperties(this object source, object target, Type propertySourceType)
        {
            // Names come from propertySourceType's writable properties, but values are read from
            // and written to each object's own properties of those names, with no type check; null
            // source values are skipped.
            IEnumerable<PropertyInfo> properties = propertySourceType.GetProperties().Where(p => p.CanWrite);
            foreach (PropertyInfo property in properties)
            {
                PropertyInfo sourcePI = source.GetType().GetProperty(property.Name);
                PropertyInfo targetPI = target.GetType().GetProperty(property.Name);
                if (sourcePI != null && targetPI != null && targetPI.CanWrite)
                {
                    object value1 = sourcePI.GetValue(source, null);
                    if (value1 != null)
                    {
                        targetPI.SetValue(target, value1, null);
                    }
                }
            }
        }

        public static void CopySameNameProperty(this object source, object target, string propertyName)
        {
            PropertyInfo sourcePI = source.GetType().GetProperty(propertyName);
            PropertyInfo targetPI = target.GetType().GetProperty(propertyName);
            // Copies only when both properties exist with identical declared types, and unlike
            // CopyAllSameNameProperties it copies a null value too.
            if (sourcePI != null && targetPI != null && targetPI.CanWrite && targetPI.PropertyType == sourcePI.PropertyType)
            {
                targetPI.SetValue(target, sourcePI.GetValue(source, null), null);
            }
        }
    }
}
