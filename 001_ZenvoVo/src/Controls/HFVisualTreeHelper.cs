/*
 * Searches and walks WPF element trees by following both visual children and the values of
 * properties named by ContentPropertyAttribute, which it reads by reflection. GetTemplateChild
 * finds the n-th element of a given type under a control, going through Panel children and content
 * properties and sharing one match counter across all branches. Traversal runs a pre-order
 * depth-first walk that hands each node, its depth and a caller state to a callback, and ends the
 * whole walk once a callback marks its args handled. Both use GetContentProperties to reach
 * elements held in content properties rather than in visual children.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

namespace ZenvoVo.Controls
{
    /// <summary>
    /// 树遍历访问器
    /// </summary>
    public class VisualTraversalCallbackArgs : EventArgs
    {
        /// <summary>
        /// 当前访问的元素
        /// </summary>
        public DependencyObject Element { get; private set; }

        /// <summary>
        /// 当前元素在为树中的深度, 起始是0
        /// </summary>
        public int Depth { get; private set; }

        /// <summary>
        /// 是否截断以后的遍历过程
        /// </summary>
        public bool IsHandled { get; set; }

        /// <summary>
        /// 遍历过程中传递的用户自定义参数
        /// </summary>
        public object UserState { get; internal set; }

        /// <summary>
        /// Element, Depth and UserState are set here; IsHandled is the only value a callback can
        /// change, and Traversal reads it right after the call.
        /// </summary>
        public VisualTraversalCallbackArgs(DependencyObject element, int depth, object userState)
        {
            Element = element;
            Depth = depth;
            UserState = userState;
        }

        public VisualTraversalCallbackArgs(DependencyObject element, int depth)
            : this(element, depth, null)
        {
        }
    }

    /// <summary>
    /// 可视树辅助类,方便在MVVM模式下方便的访问VisualTree的某个Control
    /// </summary>
    public static class HFVisualTreeHelper
    {
        #region Get Template Child

        /// <summary>
        /// 递归的获得指定类型对象
        /// </summary>
        /// <returns></returns>
        public static DependencyObject GetTemplateChild(this Control control, Type type)
        {
            // Index 0 asks for the first match.
            return GetTemplateChild(control, type, 0);
        }

        public static DependencyObject GetTemplateChild(this Control control, Type type, int index)
        {
            int count = 0;
            // The search starts at the control's first visual child; VisualTreeHelper.GetChild
            // throws when the control has no visual child, so the control must already have one.
            return GetTemplateChild(control, VisualTreeHelper.GetChild(control, 0), type, index, ref count);
        }

        /// <summary>
        /// 递归的获得指定类型对象
        /// </summary>
        /// <returns></returns>
        public static DependencyObject GetTemplateChild(this Control control, DependencyObject element, Type type, int index, ref int count)
        {
            DependencyObject result = null;

            if (element == null)
            {
                return null;
            }

            // The type itself and its derived types match; count is shared by every branch, so
            // the index-th match in traversal order is returned.
            if (type.IsInstanceOfType(element))
            {
                // Post-increment: with index 1, the first match sees 0 < 1 and is skipped while
                // count becomes 1, and the second sees 1 < 1 false and is returned. A match is
                // never searched further, so matches nested inside it are not counted.
                if (count++ < index)
                {
                    return null;
                }
                else
                {
                    return element;
                }
            }
            else
            {
                // Only Panel children are followed here, not general visual children; other
                // containers are reached only through their content properties below.
                if (element is Panel)
                {
                    foreach (UIElement child in (element as Panel).Children)
                    {
                        result = GetTemplateChild(control, child, type, index, ref count);
                        if (result != null)
                        {
                            return result;
                        }
                    }
                }
            }

            // Content properties are searched for every element that did not match, panels
            // included once their children have been searched.
            List<DependencyObject> properties = GetContentProperties(element);
            foreach (var property in properties)
            {
                result = GetTemplateChild(control, property, type, index, ref count);
                if (result != null)
                {
                    return result;
                }
            }
            return null;
        }

        /// <summary>
        /// 获取元素的第一个内容属性值
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static DependencyObject GetFirstContentElement(DependencyObject element)
        {
            // Only the first ContentPropertyAttribute found, with inheritance, is used; a named
            // property that does not exist, or a value that is not a DependencyObject, gives null.
            object[] attributes = element.GetType().GetCustomAttributes(typeof(ContentPropertyAttribute), true);
            if (attributes.Length > 0)
            {
                ContentPropertyAttribute attribute = attributes[0] as ContentPropertyAttribute;
                PropertyInfo property = element.GetType().GetProperty(attribute.Name);
                if (property == null) return null;
                return property.GetValue(element, null) as DependencyObject;
            }

            return null;
        }

        /// <summary>
        /// 获取元素所有内容属性, 在微软自带的ComboBox模板中，ComboBoxItem 被保存在
        /// DropDown.Child.(Popup.Child).Children里面，而不是直接保存在ComboBox的VisualTree里，所以又写了这个方法来遍历元素所有属性
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static List<DependencyObject> GetContentProperties(DependencyObject element)
        {
            List<DependencyObject> properties = new List<DependencyObject>();
            object[] attributes = element.GetType().GetCustomAttributes(typeof(ContentPropertyAttribute), true);
            // Keeps only values that are DependencyObjects, so plain content such as a string is
            // dropped, and a type without the attribute gives an empty list.
            foreach (ContentPropertyAttribute attribute in attributes)
            {
                PropertyInfo property = element.GetType().GetProperty(attribute.Name);
                if (property == null) continue;
                object propertyValue = property.GetValue(element, null);
                if (propertyValue is DependencyObject)
                {
                    properties.Add(propertyValue as DependencyObject);
                }
            }

            return properties;
        }

        #endregion

        #region 可视树遍历算法
        /// <summary>
        /// 深度优先遍历逻辑上或者物理上的可视树或者其他数据结构
        /// </summary>
        /// <remarks>
        /// 可视树不象普通的树结构，它的树结构是通过 “可视孩子的集合” 和 “内容属性” 维系
        /// </remarks>
        public static bool Traversal(DependencyObject root, VisualTraversalCallback callback)
        {
            // Starts at depth 0 with no user state.
            return Traversal(root, callback, 0);
        }

        /// <summary>
        /// 遍历函数, 传入userstate
        /// </summary>
        /// <param name="element">要遍历的树</param>
        /// <param name="callback">回调函数</param>
        /// <param name="userState">用户自定义的状态信息</param>
        /// <returns></returns>
        public static bool Traversal(DependencyObject element, VisualTraversalCallback callback, object userState)
        {
            return Traversal(element, callback, 0, userState);
        }

        /// <summary>
        /// 遍历函数, 不传入userstate
        /// </summary>
        /// <param name="element">要遍历的树</param>
        /// <param name="callback">回调函数</param>
        /// <param name="depth">要遍历的深度,如果不传入则默认是0</param>
        /// <returns></returns>
        public static bool Traversal(DependencyObject element, VisualTraversalCallback callback, int depth)
        {
            return Traversal(element, callback, depth, null);
        }

        /// <summary>
        /// 遍历函数,传入所有的参数
        /// </summary>
        /// <param name="element">要遍历的树</param>
        /// <param name="callback">回调函数</param>
        /// <param name="depth">要遍历的深度,如果不传入则默认是0</param>
        /// <param name="userState">用户自定义的状态信息</param>
        /// <returns></returns>
        public static bool Traversal(DependencyObject element, VisualTraversalCallback callback, int depth, object userState)
        {
            // A null element or callback ends this branch as not handled.
            if (element == null || callback == null)
                return false;
            // Post-increment: this node reports the current depth and its children get one more,
            // so the root is 0 and its children are 1.
            VisualTraversalCallbackArgs args = new VisualTraversalCallbackArgs(element, depth++, userState);
            callback(args);
            // True is passed up through every recursive call, so IsHandled on any node ends the
            // whole traversal.
            if (args.IsHandled)
                return true;
            // An enumerable element is walked only through its items that are DependencyObjects;
            // its visual children and content properties are not visited.
            if (element is IEnumerable)
            {
                foreach (var child in element as IEnumerable)
                {
                    if (child is DependencyObject)
                    {
                        if (Traversal(child as DependencyObject, callback, depth, userState))
                            return true;
                    }
                }
                return false;
            }
            else
            {
                int count = 0;
                // 物理的可视树
                if (element is UIElement)
                {
                    // A node that is not a UIElement keeps count 0 and skips visual children.
                    count = VisualTreeHelper.GetChildrenCount(element);
                }

                for (int i = 0; i < count; i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(element, i);
                    if (Traversal(child, callback, depth, userState)) return true;
                }

                // 逻辑的可视树 ===> 对于一个Visual元素来说，多种结构是同时存在的
                if (count < 1)
                {
                    // Content properties are read only when the node has no visual children, so a
                    // UIElement that has visual children is walked through those alone.
                    List<DependencyObject> contentProperties = GetContentProperties(element);
                    foreach (var item in contentProperties)
                    {
                        if (Traversal(item, callback, depth, userState)) return true;
                    }
                }
                // False means the subtree was fully visited and no callback set IsHandled.
                return false;
            }
        }
        #endregion
    }
}
