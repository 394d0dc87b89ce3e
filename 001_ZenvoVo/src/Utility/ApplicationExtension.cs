/*
 * Extension helpers for the application's visual tree. One finds and caches a root Panel; the
 * others test whether an element connects to the root visual or to a given ancestor.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Controls.Primitives;

namespace ZenvoVo.Utility
{
    public static class ApplicationExtension
    {
        private static Panel _rootPanel;

        public static Panel GetRootPanel(this Application target)
        {
            // After the first successful search the panel stays cached in a static field. While no
            // panel has been found, each call searches again.
            if (_rootPanel == null)
            {
                UpdateRootPanel(target);
            }
            return _rootPanel;
        }

        private static void UpdateRootPanel(Application target)
        {
            DependencyObject root = target.RootVisual;
            // Only the direct children of RootVisual are checked, and the last Panel among them is
            // kept.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(root); i++)
            {
                DependencyObject o = VisualTreeHelper.GetChild(root, i);
                if (o is Panel)
                    _rootPanel = o as Panel;
            }
        }



        /// <summary>
        /// Check if current element is in the Silverlight root visual tree.
        /// </summary>
        public static bool IsInVisualTree(this FrameworkElement element)
        {
            return IsInVisualTree(element, Application.Current.RootVisual as FrameworkElement);
        }

        /// <summary>
        /// Check if current element is in the specified visual tree.
        /// </summary>
        public static bool IsInVisualTree(this FrameworkElement element, FrameworkElement ancestor)
        {
            FrameworkElement currentElement = element;
            while (currentElement != null)
            {
                // Reaching any Popup on the way up also returns true. The walk follows the logical
                // Parent and falls back to the visual parent when Parent is null. It returns false
                // once neither leads any further.
                if (currentElement == ancestor || currentElement is Popup)
                {
                    return true;
                }
                if (currentElement.Parent == null)
                {
                    currentElement = VisualTreeHelper.GetParent(currentElement) as FrameworkElement;
                }
                else
                {
                    currentElement = currentElement.Parent as FrameworkElement;
                }
            }

            return false;
        }
    }

}
