/*
 * Extension methods that turn a FrameworkElement's RenderTransform into a TransformGroup and hand
 * out its scale, skew, rotate and translate children. Every other method calls GetTransformGroup
 * first, which reuses an existing group or wraps the current transform in a new one and assigns it
 * back to the element, so asking for a transform can replace RenderTransform. The Get methods
 * return the first child of the requested type, or insert a new identity transform placed to keep
 * the order scale, skew, rotate, translate. ChangeRenderTransformOriginByPoint works on the group
 * after GetTransfromGroupWithValue has rebuilt it into exactly those four.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace ZenvoVo.Utility
{
    public static class TransformHelper
    {
        #region Method.safe
        /// <summary>
        /// Rebuilds the element's own group in place as exactly [scale, skew, rotate, translate]. A
        /// missing type gets a new identity transform, and when a type appears several times the
        /// last one found is kept.
        /// </summary>
        public static TransformGroup GetTransfromGroupWithValue(this FrameworkElement targetElement)
        {
            TransformGroup transformGroup = targetElement.GetTransformGroup();

            ScaleTransform scale = new ScaleTransform();
            SkewTransform skew = new SkewTransform();
            RotateTransform rotate = new RotateTransform();
            TranslateTransform translate = new TranslateTransform();

            foreach (Transform transform in transformGroup.Children)
            {
                if (transform is ScaleTransform)
                {
                    scale = transform as ScaleTransform;
                }
                else if (transform is SkewTransform)
                {
                    skew = transform as SkewTransform;
                }
                else if (transform is RotateTransform)
                {
                    rotate = transform as RotateTransform;
                }
                else if (transform is TranslateTransform)
                {
                    translate = transform as TranslateTransform;
                }
            }
            // Clearing drops every other child, including transforms of other kinds such as a
            // MatrixTransform and the extra copies of duplicated types.
            transformGroup.Children.Clear();
            transformGroup.Children.Add(scale);
            transformGroup.Children.Add(skew);
            transformGroup.Children.Add(rotate);
            transformGroup.Children.Add(translate);
            return transformGroup;
        }

        /// <summary>
        /// Returns an existing group unchanged; otherwise builds a new group and sets it as
        /// RenderTransform.
        /// </summary>
        public static TransformGroup GetTransformGroup(this FrameworkElement targetElement)
        {
            if (targetElement.RenderTransform is TransformGroup)
            {
                return targetElement.RenderTransform as TransformGroup;
            }
            // A lone scale, skew, rotate or translate becomes the only child. Any other kind of
            // transform, or none, leaves the new group empty, and that transform is lost from the
            // element.
            TransformGroup transformGroup = new TransformGroup();
            if (targetElement.RenderTransform is ScaleTransform)
            {
                transformGroup.Children.Add(targetElement.RenderTransform as ScaleTransform);
            }
            else if (targetElement.RenderTransform is SkewTransform)
            {
                transformGroup.Children.Add(targetElement.RenderTransform as SkewTransform);
            }
            else if (targetElement.RenderTransform is RotateTransform)
            {
                transformGroup.Children.Add(targetElement.RenderTransform as RotateTransform);
            }
            else if (targetElement.RenderTransform is TranslateTransform)
            {
                transformGroup.Children.Add(targetElement.RenderTransform as TranslateTransform);
            }
            targetElement.RenderTransform = transformGroup;
            return transformGroup;
        }

        public static ScaleTransform GetScaleTransform(this FrameworkElement targetElement)
        {
            TransformGroup transformGroup = targetElement.GetTransformGroup();
            foreach (Transform transform in transformGroup.Children)
            {
                if (transform is ScaleTransform)
                {
                    return transform as ScaleTransform;
                }
            }

            // Inserted at index 0 so a new scale applies before every existing child.
            var newScale = new ScaleTransform();
            transformGroup.Children.Insert(0, newScale);
            return newScale;
        }

        public static SkewTransform GetSkewTransform(this FrameworkElement targetElement)
        {
            TransformGroup transformGroup = targetElement.GetTransformGroup();
            foreach (Transform transform in transformGroup.Children)
            {
                if (transform is SkewTransform)
                {
                    return transform as SkewTransform;
                }
            }
            var newSkew = new SkewTransform();
            // Goes before the first rotate or translate, e.g. [scale, rotate, translate] becomes
            // [scale, skew, rotate, translate]. Without either it is appended.
            int n = transformGroup.Children.IndexOf(transformGroup.Children.FirstOrDefault(t => t is RotateTransform || t is TranslateTransform));
            if (n >= 0)
            {
                transformGroup.Children.Insert(n, newSkew);
            }
            else
            {
                transformGroup.Children.Add(newSkew);
            }
            return newSkew;
        }

        public static RotateTransform GetRotateTransform(this FrameworkElement targetElement)
        {
            TransformGroup transformGroup = targetElement.GetTransformGroup();
            foreach (Transform transform in transformGroup.Children)
            {
                if (transform is RotateTransform)
                {
                    return transform as RotateTransform;
                }
            }
            var newrotate = new RotateTransform();
            // Goes before the first translate, so rotation applies before translation; without one
            // it is appended.
            int n = transformGroup.Children.IndexOf(transformGroup.Children.FirstOrDefault(t => t is TranslateTransform));
            if (n >= 0)
            {
                transformGroup.Children.Insert(n, newrotate);
            }
            else
            {
                transformGroup.Children.Add(newrotate);
            }
            return newrotate;
        }

        public static TranslateTransform GetTranslateTransform(this FrameworkElement targetElement)
        {
            TransformGroup transformGroup = targetElement.GetTransformGroup();
            // n ends up equal to the child count, because a match returns early.
            int n = 0;
            foreach (Transform transform in transformGroup.Children)
            {
                n++;
                if (transform is TranslateTransform)
                {
                    return transform as TranslateTransform;
                }
            }
            var newtranslate = new TranslateTransform();
            // With more than three children the new translate goes to index 3, e.g. [scale, skew,
            // rotate, matrix] becomes [scale, skew, rotate, translate, matrix]. With three or
            // fewer it is appended.
            if (n > 3)
            {
                transformGroup.Children.Insert(3, newtranslate);
            }
            else
            {
                transformGroup.Children.Add(newtranslate);
            }
            return newtranslate;
        }

        /// <summary>
        /// 更改target的变换中心，使目标UI元素的位置稳定不变（伪随意变换中心）
        /// </summary>
        public static void ChangeRenderTransformOriginByPoint(this FrameworkElement target, Point centerPoint)
        {
            // These are fallbacks. After GetTransfromGroupWithValue the group holds one scale and
            // one translate, so the loop replaces both with the group's own instances.
            ScaleTransform scale = new ScaleTransform();
            TranslateTransform translate = new TranslateTransform();
            TransformGroup transformGroup = target.GetTransfromGroupWithValue();
            foreach (Transform t in transformGroup.Children)
            {
                if (t is ScaleTransform) { scale = t as ScaleTransform; }
                else if (t is TranslateTransform) { translate = t as TranslateTransform; }
            }
            // A zero ActualWidth or ActualHeight throws. By then the group has already been
            // rebuilt, but scale and translate are not yet changed.
            if (target.ActualWidth == 0 || target.ActualHeight == 0)
            {
                throw new Exception("target size cannot be 0.");
            }

            // Scaling x about centre c gives c + s(x − c), so moving the centre from c to p shifts
            // the scaled result by (p − c)(1 − s), and the translate gets the opposite. For
            // example, with ScaleX 2, CenterX 0 and new X 50: tranX = (0 − 50)(1 − 2) = 50, and 50
            // + 2(x − 50) + 50 = 2x, as before.
            double tranX = (scale.CenterX - centerPoint.X) * (1 - scale.ScaleX);
            double tranY = (scale.CenterY - centerPoint.Y) * (1 - scale.ScaleY);

            scale.CenterX = centerPoint.X;
            scale.CenterY = centerPoint.Y;

            // Added to the existing offset rather than assigned, so any earlier translation is
            // kept.
            translate.X += tranX;
            translate.Y += tranY;
        }
        #endregion
    }
}
