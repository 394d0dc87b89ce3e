using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Markup;
using ZenvoVo.XmlSerializer;

namespace ZenvoVo.ComponentModel
{
    // Model의 Motion을 만듭니다.
    public class MotionFactory
    {
        /// <summary>
        /// Target에 Translate의 Animation을 만듭니다.
        /// </summary>
        /// <param name="target">방식을 적용할 대상입니다. 이름값으로 선정됩니다.</param>
        /// <param name="beginTime">적용될 시간을 의미합니다.</param>
        /// <param name="beginOffset">X,Y의 시작 Offset을 의미합니다.</param>
        /// <param name="translateX">x이동 keyFrame을 의미합니다.</param>
        /// <param name="translateY">y이동 keyFrame을 의미합니다.</param>
        /// <param name="overheadRate">
        /// 오버헤드(beginningFrame의 맨뒤에 추가될 frame : endingFrame의 맨 앞에 추가될 frame의 비율 : endeingFrame)
        /// 양수면 역순(수축 후 확장) 음수면 정순(확장 후 수축) 입니다.
        /// </param>
        /// <returns>translater의 Story Board입니다.</returns>
        public Storyboard CreateTranslate(string target, TimeSpan beginTime, Point beginOffset, SplineDoubleKeyFrame translateX, SplineDoubleKeyFrame translateY, double overheadRate)
        {
            // Passing an empty name makes the overload below leave out the x:Name attribute, so
            // the storyboard is unnamed.
            return CreateTranslate("", target, beginTime, beginOffset, translateX, translateY, overheadRate);
        }

        /// <summary>
        /// Target에 Translate의 Animation을 만듭니다.
        /// </summary>
        /// <param name="name">Storyboard의 이름을 의미합니다.</param>
        /// <param name="target">방식을 적용할 대상입니다. 이름값으로 선정됩니다.</param>
        /// <param name="beginTime">적용될 시간을 의미합니다.</param>
        /// <param name="beginOffset">X,Y의 시작 Offset을 의미합니다.</param>
        /// <param name="translateX">x이동 keyFrame을 의미합니다.</param>
        /// <param name="translateY">y이동 keyFrame을 의미합니다.</param>
        /// <param name="overheadRate">
        /// 오버헤드(beginningFrame의 맨뒤에 추가될 frame : endingFrame의 맨 앞에 추가될 frame의 비율 : endeingFrame)
        /// 양수면 역순(수축 후 확장) 음수면 정순(확장 후 수축) 입니다.
        /// </param>
        /// <returns>translater의 Story Board입니다.</returns>
        public Storyboard CreateTranslate(string name, string target, TimeSpan beginTime, Point beginOffset, SplineDoubleKeyFrame translateX, SplineDoubleKeyFrame translateY, double overheadRate)
        {
            // The storyboard is built as XAML text and parsed once at the end, so every value
            // appended here must form valid markup or the final load fails.
            var template = new StringBuilder();
            template.Append("<Storyboard xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\"");
            // A null or empty name never produces an x:Name attribute.
            if (!string.IsNullOrEmpty(name)) { template.Append(" x:Name=\"").Append(name).Append("\""); }
            template.Append(">");

            #region Translate
            if (translateX != null)
            {
                template.Append("<DoubleAnimationUsingKeyFrames BeginTime=\"").Append(beginTime.ToString()).Append("\" Storyboard.TargetName=\"").Append(target).Append("\"");
                // The target element's RenderTransform must be a TransformGroup whose child at
                // index 3 is a TranslateTransform; with any other shape the property path cannot
                // resolve.
                template.Append(" Storyboard.TargetProperty=\"(UIElement.RenderTransform).(TransformGroup.Children)[3].(TranslateTransform.X)\">");
                    // A NaN offset skips the zero-time frame, so the animation starts from the
                    // element's current X value.
                    if (!double.IsNaN(beginOffset.X))
                        {
                        template.Append(" <SplineDoubleKeyFrame");
                        template.Append(" KeyTime=\"00:00:00\"");
                        // Numbers are written with the invariant culture, so the markup parses
                        // under any culture.
                        template.Append(" Value=\"").Append(beginOffset.X.ToString(CultureInfo.InvariantCulture)).Append("\" />");
                    }
                    template.Append(" <SplineDoubleKeyFrame");
                    template.Append(" KeyTime=\"").Append(translateX.KeyTime.ToString()).Append("\"");
                    template.Append(" Value=\"").Append(translateX.Value.ToString(CultureInfo.InvariantCulture)).Append("\"");
                    // This appends KeySpline's own ToString, while the Y branch writes the two
                    // control points separately, so the X and Y splines can serialize differently.
                    template.Append(" KeySpline=\"").Append(translateX.KeySpline).Append("\" />");

                    // A rate of zero or below adds no overhead frames, so only a positive rate
                    // produces them.
                    if (overheadRate > 0)
                    {
                        // As on the Y track: the value overshoots to v times (1 + rate) at t plus
                        // twice t times rate, and settles back to v a further step of that time
                        // times rate later. For t = 1 s, v = 100 and rate 0.5: 150 at 2 s, 100 at 3 s.
                        long overheadTicks = translateX.KeyTime.TimeSpan.Ticks;
                        overheadTicks = overheadTicks + ((long)(overheadTicks * overheadRate)) * 2;
                        template.Append(" <SplineDoubleKeyFrame");
                        template.Append(" KeyTime=\"").Append(new TimeSpan(overheadTicks).ToString()).Append("\"");
                        template.Append(" Value=\"").Append((translateX.Value + translateX.Value * overheadRate).ToString(CultureInfo.InvariantCulture)).Append("\" />");
                        template.Append(" <SplineDoubleKeyFrame");
                        template.Append(" KeyTime=\"").Append(new TimeSpan(overheadTicks + (long)(overheadTicks * overheadRate)).ToString()).Append("\"");
                        template.Append(" Value=\"").Append(translateX.Value.ToString(CultureInfo.InvariantCulture)).Append("\" />");
                    }
                template.Append(" </DoubleAnimationUsingKeyFrames>");
            }
            if (translateY != null)
            {
                template.Append("<DoubleAnimationUsingKeyFrames BeginTime=\"").Append(beginTime.ToString()).Append("\" Storyboard.TargetName=\"").Append(target).Append("\"");
                template.Append(" Storyboard.TargetProperty=\"(UIElement.RenderTransform).(TransformGroup.Children)[3].(TranslateTransform.Y)\">");
                    if (!double.IsNaN(beginOffset.Y))
                        {
                        template.Append(" <SplineDoubleKeyFrame");
                        template.Append(" KeyTime=\"00:00:00\"");
                        template.Append(" Value=\"").Append(beginOffset.Y.ToString(CultureInfo.InvariantCulture)).Append("\" />");
                    }
                    template.Append(" <SplineDoubleKeyFrame");
                    template.Append(" KeyTime=\"").Append(translateY.KeyTime.ToString()).Append("\"");
                    template.Append(" Value=\"").Append(translateY.Value.ToString(CultureInfo.InvariantCulture)).Append("\"");
                    template.Append(" KeySpline=\"").Append(translateY.KeySpline.ControlPoint1.ToString(CultureInfo.InvariantCulture)).Append(",").Append(translateY.KeySpline.ControlPoint2.ToString(CultureInfo.InvariantCulture)).Append("\" />");

                    if (overheadRate > 0)
                    {
                        var keyTime = translateY.KeyTime;
                        var currentTime = keyTime.TimeSpan;

                        var frameTime = currentTime.Ticks;
                        // The time grows to t plus twice t times rate.
                        // For t = 1 s and rate 0.5, this gives 2 s.
                        frameTime = frameTime + ((long)(frameTime * overheadRate)) * 2;
                        var frameValue = translateY.Value;
                        // The value overshoots to v times (1 + rate). For v = 100 and rate 0.5,
                        // this gives 150.
                        frameValue = frameValue + (frameValue * overheadRate);
                        template.Append(" <SplineDoubleKeyFrame");
                        template.Append(" KeyTime=\"").Append(new TimeSpan(frameTime).ToString()).Append("\"");
                        template.Append(" Value=\"").Append(frameValue.ToString(CultureInfo.InvariantCulture)).Append("\" />");
                        // This is a further step of frameTime times rate. From 2 s with rate 0.5
                        // it gives 3 s, where the value settles back to v.
                        frameTime = frameTime + ((long)(frameTime * overheadRate));
                        template.Append(" <SplineDoubleKeyFrame");
                        template.Append(" KeyTime=\"").Append(new TimeSpan(frameTime).ToString()).Append("\"");
                        template.Append(" Value=\"").Append(translateY.Value.ToString(CultureInfo.InvariantCulture)).Append("\" />");
                    }
                template.Append(" </DoubleAnimationUsingKeyFrames>");
            }
            #endregion
            template.Append("</Storyboard>");

            // A markup error throws from XamlReader.Load. A successful load that is not a
            // Storyboard returns null through the as-cast.
            return XamlReader.Load(template.ToString()) as Storyboard;
        }
    }
}
