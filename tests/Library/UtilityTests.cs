/*
 * Checks the extension helpers: object cloning and property copying, QueryStringHelper,
 * IOPathHelper, text-to-color parsing, AlignInScreen, polygon clips, the ordered transform group,
 * and Runtime.IsBlend.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Xunit;
using ZenvoVo.ComponentModel;
using ZenvoVo.Utility;

namespace ZenvoVo.Tests.Library
{
    public class UtilityTests
    {
        public class Owner
        {
            public string Name { get; set; }
            public Owner Friend { get; set; }
            public int Age { get; set; }
        }

        [Fact]
        public void A_clone_copies_values_and_deep_copies_objects()
        {
            Owner source = new Owner { Name = "minji", Age = 7, Friend = new Owner { Name = "joon", Age = 9 } };

            // The clone keeps Age and gets a separate copy of Friend, but its Name comes back
            // null.
            Owner clone = source.Clone<Owner>();
            Owner target = new Owner();
            // Only the named property, Age, is copied.
            source.CopySameNameProperty(target, "Age");

            Assert.Equal(7, clone.Age);
            Assert.Null(clone.Name);
            Assert.Equal(9, clone.Friend.Age);
            Assert.NotSame(source.Friend, clone.Friend);
            Assert.Equal(7, target.Age);
        }

        [Fact]
        public void A_URL_is_parsed_decoded_and_built_again_encoded()
        {
            // "flag" has no '=', and it is dropped, which leaves two entries.
            QueryStringHelper query = new QueryStringHelper("http://example.org/search?q=black%20cat&page=2&flag");

            Assert.Equal("http://example.org/search", query.BaseUrl);
            Assert.Equal("black cat", query.QueryString["q"]);
            Assert.Equal(2, query.QueryString.Count);
            // ToString encodes the space as '+'.
            Assert.Equal("http://example.org/search?q=black+cat&page=2", query.ToString());
            query.UseUrlEncode = false;
            // With UseUrlEncode off, the space stays as it is.
            Assert.Equal("http://example.org/search?q=black cat&page=2", query.BuildUri().OriginalString);
            // A URL with no query gives no '?'.
            Assert.Equal("http://example.org/search", new QueryStringHelper("http://example.org/search").ToString());
        }

        [Fact]
        public void An_encoded_ampersand_stays_in_its_value()
        {
            QueryStringHelper query = new QueryStringHelper("http://localhost:9999/s.aspx?method=UpdateUser&username=Kim+%26+Lee");

            // The value keeps the ampersand that was encoded as %26, and '+' becomes a space.
            Assert.Equal("Kim & Lee", query.QueryString["username"]);
        }

        [Fact]
        public void The_path_and_the_file_name_of_a_URL_or_a_path()
        {
            Assert.Equal("http://example.org/images", IOPathHelper.GetPathOnly("http://example.org/images/cat.jpg"));
            Assert.Equal(@"C:\images", IOPathHelper.GetPathOnly(@"C:\images\cat.jpg"));
            // An input with no separator comes back whole.
            Assert.Equal("cat.jpg", IOPathHelper.GetPathOnly("cat.jpg"));
            // GetFileName drops the query string.
            Assert.Equal("cat.jpg", IOPathHelper.GetFileName("http://example.org/images/cat.jpg?size=large"));
            // An empty input throws NullReferenceException.
            Assert.Throws<NullReferenceException>(() => IOPathHelper.GetFileName(""));
        }

        [Fact]
        public void Text_becomes_a_color_and_a_brush()
        {
            // Six hex digits give alpha 255. The next line shows a leading space and no '#' being
            // accepted, with eight digits read as alpha first.
            Assert.Equal(Color.FromArgb(255, 255, 128, 0), "#FF8000".ToColor());
            Assert.Equal(Color.FromArgb(128, 255, 0, 0), " 80FF0000".ToColor());
            Assert.Equal(Colors.Orange, "Orange".ToColor());
            Assert.Equal(Colors.Red, "Red".ToSolidColorBrush().Color);
            // Five hex digits are refused.
            Assert.Throws<ArgumentException>(() => "#12345".ToColor());
        }

        /// <summary>
        /// Worked numbers against a 100 × 100 screen. x -10 becomes 0. x 90 with width 30 becomes
        /// 70. y 90 with height 20 becomes 80. A width of 150 moves x 50 to 0 but leaves x -50
        /// unchanged.
        /// </summary>
        [Theory]
        [InlineData(-10, 5, 30, 20, 0, 5)]
        [InlineData(90, 5, 30, 20, 70, 5)]
        [InlineData(10, -5, 30, 20, 10, 0)]
        [InlineData(10, 90, 30, 20, 10, 80)]
        [InlineData(50, 40, 150, 20, 0, 40)]
        [InlineData(-50, 40, 150, 20, -50, 40)]
        public void A_rect_is_moved_inside_the_screen(double x, double y, double width, double height, double alignedX, double alignedY)
        {
            Rect aligned = new Rect(x, y, width, height).AlignInScreen(new Rect(0, 0, 100, 100));

            Assert.Equal(alignedX, aligned.X);
            Assert.Equal(alignedY, aligned.Y);
        }

        [Fact]
        public void A_polygon_clip_is_made_and_moved()
        {
            TextBlock element = new TextBlock();

            // Two points are refused; three make a clip.
            Assert.False(element.MakeLinePathClip(new Point(0, 0), new Point(1, 1)));
            Assert.True(element.MakeLinePathClip(new Point(0, 0), new Point(10, 0), new Point(10, 10)));
            Assert.True(element.SetLinePathClip(new Point(1, 1), new Point(20, 1), new Point(20, 20)));
            // A four-point set is refused, and the figure keeps the three points set before it.
            Assert.False(element.SetLinePathClip(new Point(1, 1), new Point(2, 2), new Point(3, 3), new Point(4, 4)));

            var figure = element.GetClipPathFigure();
            Assert.Equal(new Point(1, 1), figure.StartPoint);
            Assert.Equal(new[] { new Point(20, 1), new Point(20, 20) }, figure.Segments.Cast<LineSegment>().Select(s => s.Point));
            Assert.Equal(FillRule.Nonzero, ((PathGeometry)element.Clip).FillRule);
        }

        [Fact]
        public void The_transform_group_is_kept_in_order_and_the_origin_moves_without_a_jump()
        {
            RotateTransform rotate = new RotateTransform();
            TextBlock element = new TextBlock { Width = 100, Height = 50, RenderTransform = rotate };
            // The element already has a lone RotateTransform. Asking for a scale builds a group
            // that keeps that same rotate.
            ScaleTransform scale = element.GetScaleTransform();
            scale.ScaleX = scale.ScaleY = 2;

            // With scale 2 on a 100-wide element, moving the origin to (50, 20) sets CenterX to 50
            // and a translate of (50, 20).
            element.ChangeRenderTransformOriginByPoint(new Point(50, 20));
            TransformGroup group = element.GetTransfromGroupWithValue();

            Assert.Equal(new[] { typeof(ScaleTransform), typeof(SkewTransform), typeof(RotateTransform), typeof(TranslateTransform) }, group.Children.Select(t => t.GetType()));
            Assert.Same(rotate, element.GetRotateTransform());
            Assert.Equal(50, scale.CenterX);
            Assert.Equal(50, element.GetTranslateTransform().X);
            Assert.Equal(20, element.GetTranslateTransform().Y);
            // An element without transforms throws.
            Assert.Throws<Exception>(() => new TextBlock().ChangeRenderTransformOriginByPoint(new Point(1, 1)));
            TextBlock moved = new TextBlock();
            moved.GetScaleTransform();
            moved.GetTranslateTransform();
            moved.GetRotateTransform();
            moved.GetSkewTransform();
            // Getters called in another order still give the group order Scale, Skew, Rotate,
            // Translate.
            Assert.Equal(new[] { typeof(ScaleTransform), typeof(SkewTransform), typeof(RotateTransform), typeof(TranslateTransform) }, moved.GetTransformGroup().Children.Select(t => t.GetType()));
        }

        [Fact]
        public void The_test_host_is_no_design_tool()
        {
            Assert.False(Runtime.IsBlend);
        }
    }
}
