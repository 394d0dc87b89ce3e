/*
 * Covers the visual-tree helpers. FontManager downloads a font once per URL, caches it in
 * FontSourceDictionary, and applies it to text elements under the element it is set on.
 * HFVisualTreeHelper.Traversal walks a tree depth-first and can stop early. GetTemplateChild finds
 * descendants by type, and the other helpers report the root panel and whether an element is in
 * the visual tree.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Xunit;
using ZenvoVo.Controls;
using ZenvoVo.Utility;

namespace ZenvoVo.Tests.Library
{
    public class VisualTreeTests
    {
        [Fact]
        public void A_font_is_downloaded_once_and_applied_to_the_text_elements()
        {
            string font = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".ttf");
            // A four-byte file at a unique temp path serves as the font download.
            File.WriteAllBytes(font, new byte[] { 0, 1, 0, 0 });
            string url = new Uri(font).AbsoluteUri;
            TextBlock first = new TextBlock();
            TextBox second = new TextBox();
            StackPanel panel = new StackPanel();
            panel.Children.Add(first);
            panel.Children.Add(second);
            Page.Ensure();
            TextBlock parked = new TextBlock();
            // This element is given an empty source before the download, and is later expected to
            // share the downloaded FontSource.
            FontManager.SetFontSource(parked, "");

            // Setting the source on the panel reaches both the TextBlock and the TextBox inside
            // it.
            FontManager.SetFontSource(panel, url);
            Assert.True(Page.RunUntil(() => first.FontSource != null));
            TextBlock later = new TextBlock();
            // An element set after the download gets the cached instance, and the dictionary holds
            // the URL only once.
            FontManager.SetFontSource(later, url);

            Assert.NotNull(second.FontSource);
            Assert.Same(first.FontSource, later.FontSource);
            Assert.Same(first.FontSource, parked.FontSource);
            Assert.Single(FontManager.Current.FontSourceDictionary.Keys, k => k == url);
        }

        [Fact]
        public void The_traversal_visits_every_element_by_depth_and_stops_when_handled()
        {
            StackPanel inner = new StackPanel();
            inner.Children.Add(new TextBlock());
            Grid root = new Grid();
            root.Children.Add(inner);
            root.Children.Add(new Button { Content = new TextBlock() });
            List<string> visited = new List<string>();

            // Visits parents before children, with depth starting at 0; the Button's content
            // counts as its child at depth 2.
            HFVisualTreeHelper.Traversal(root, e => visited.Add(e.Depth + e.Element.GetType().Name));
            // Returns true once a visit marks IsHandled, here at the first StackPanel.
            bool stopped = HFVisualTreeHelper.Traversal(root, e => e.IsHandled = e.Element is StackPanel);

            Assert.Equal(new[] { "0Grid", "1StackPanel", "2TextBlock", "1Button", "2TextBlock" }, visited);
            Assert.True(stopped);
            UserControl control = new UserControl { Content = root };
            // The Grid matches Panel, so a base type counts.
            Assert.Same(root, control.GetTemplateChild(typeof(Panel)));
        }

        [Fact]
        public void The_template_child_search_matches_the_type_itself_and_counts_matches_across_branches()
        {
            Button first = new Button();
            Button second = new Button();
            StackPanel panel = new StackPanel();
            panel.Children.Add(new TextBlock());
            panel.Children.Add(first);
            Grid grid = new Grid();
            grid.Children.Add(panel);
            grid.Children.Add(second);
            UserControl control = new UserControl { Content = grid };

            // The first Button in traversal order is found. Index 1 with ButtonBase gives the
            // second match, which sits in another branch.
            Assert.Same(first, control.GetTemplateChild(typeof(Button)));
            Assert.Same(second, control.GetTemplateChild(typeof(ButtonBase), 1));
        }

        [Fact]
        public void The_root_panel_and_whether_an_element_is_in_the_visual_tree()
        {
            Page.Ensure();
            Grid layoutRoot = new Grid();
            TextBlock shown = new TextBlock();
            layoutRoot.Children.Add(shown);
            // GetRootPanel returns the panel that is the content of RootVisual.
            Application.Current.RootVisual = new UserControl { Content = layoutRoot };
            Popup popup = new Popup { Child = new StackPanel() };
            TextBlock inPopup = new TextBlock();
            ((StackPanel)popup.Child).Children.Add(inPopup);

            Assert.Same(layoutRoot, Application.Current.GetRootPanel());
            Assert.True(shown.IsInVisualTree());
            // An element inside a Popup counts as in the visual tree, while a fresh TextBlock does
            // not.
            Assert.True(inPopup.IsInVisualTree());
            Assert.False(new TextBlock().IsInVisualTree());
        }
    }
}
