/*
 * Exercises the browser helpers against the host page that Page.Ensure sets up. PlugInBuilder
 * reads the plug-in's object tag into attributes, params and split init params, and rebuilds the
 * tag as text. PlugInSize and PlugInHelper convert between HTML lengths and grid lengths, write
 * size attributes back, and reach the clipboard. MouseWheelHelper turns the browser's wheel events
 * into WheelScroll events for one element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using Xunit;
using ZenvoVo.Interface;
using ZenvoVo.Utility;

namespace ZenvoVo.Tests.Library
{
    public class BrowserTests
    {
        [Fact]
        public void The_object_tag_of_the_host_page_with_its_init_params_split_and_the_prompt_without_params_or_comments()
        {
            Page.Ensure();
            PlugInBuilder builder = new PlugInBuilder();

            Assert.Equal("silverlightControl", builder.Attributes["ID"]);
            // initParams is split on commas only, so every key after the first keeps its leading
            // space, and the keys stay in their order in the tag.
            Assert.Equal(new[] { "theme", " size", " feed" }, builder.InitParams.Keys);
            Assert.Equal("2", builder.InitParams[" size"]);
            Assert.Equal("/photos?q=cat", builder.InitParams[" feed"]);
            Assert.True(builder.Params.ContainsKey("source"));
            // The object tag carries five param elements in all.
            Assert.Equal(5, builder.Params.Count);

            string tag = builder.ToString();
            // The rebuilt tag joins the init params with ", ", which restores the spaces. The
            // install prompt follows the params, and the HTML comment is removed.
            Assert.Contains("<param name=\"source\" value=\"http://localhost/ClientBin/App.xap\"/>", tag);
            Assert.Contains("<param name=\"initParams\" value=\"theme=dark, size=2, feed=/photos?q=cat\"/>", tag);
            Assert.DoesNotContain("<!--", tag);
            Assert.EndsWith("<a href=\"#install\">Install the plug-in</a></object>", tag);
        }

        [Fact]
        public void The_install_prompt_keeps_nothing_of_the_params()
        {
            Page.Ensure();

            // The prompt HTML keeps its comment and contains none of the param tags.
            Assert.Equal("<!-- install prompt --><a href=\"#install\">Install the plug-in</a>", new PlugInBuilder().InstallPromptHtml);
        }

        [Fact]
        public void The_plug_in_size_in_grid_lengths_and_the_clipboard()
        {
            Page.Ensure();
            PlugInSize size = PlugInHelper.Size;

            // The page's width is reported as a star length of 1.
            Assert.True(size.Width.IsStar);
            Assert.Equal(1.0, size.Width.Value);
            // "300px" gives 300 pixels, an empty value gives Auto, and 0.5 star gives "50%".
            Assert.Equal(300, PlugInSize.HtmlLengthToGridLength("300px").Value);
            Assert.True(PlugInSize.HtmlLengthToGridLength("").IsAuto);
            Assert.Equal("50%", PlugInSize.GridLengthToHtmlLength(new GridLength(0.5, GridUnitType.Star)));
            // Setting Height writes the plain number into the plug-in's height attribute.
            size.Height = new GridLength(480);
            Assert.Equal("480", HtmlPage.Plugin.GetAttribute("height"));

            Assert.True(PlugInHelper.SetClipboardText("black cat"));
            Assert.Equal("black cat", PlugInHelper.GetClipboardText());
        }

        [Fact]
        public void The_browser_wheel_reaches_the_element_under_the_pointer()
        {
            Page.Ensure();
            Grid element = new Grid();
            MouseWheelHelper helper = new MouseWheelHelper(element);
            List<double> deltas = new List<double>();
            helper.WheelScroll += (s, e) => { deltas.Add(e.Delta); e.Handled = true; };
            // Raises a browser wheel event on the plug-in that carries only the given property,
            // and returns its args so DefaultPrevented can be checked.
            Func<string, double, HtmlEventArgs> wheel = (name, value) =>
            {
                ScriptObject browserEvent = new ScriptObject();
                browserEvent.SetProperty(name, value);
                HtmlEventArgs args = new HtmlEventArgs(browserEvent);
                HtmlPage.Plugin.RaiseEvent("onmousewheel", args);
                return args;
            };

            // This wheel comes before any mouse event on the element, and it is not recorded.
            wheel("wheelDelta", 240);
            element.RaiseMouse(0, new Point(5, 5));
            // The expected deltas show wheelDelta -120 arriving as -1 and detail 6 arriving as -2.
            HtmlEventArgs handled = wheel("wheelDelta", -120);
            wheel("detail", 6);
            // After the mouse event with code 2 at (500, 5), the next wheel is not recorded.
            element.RaiseMouse(2, new Point(500, 5));
            wheel("wheelDelta", 120);
            element.RaiseMouse(0, new Point(5, 5));
            // Once the helper is disposed, a wheel is not recorded even with the pointer back over
            // the element.
            helper.Dispose();
            wheel("wheelDelta", 120);

            Assert.Equal(new[] { -1.0, -2 }, deltas);
            // The handler set Handled, and the browser event's default was prevented.
            Assert.True(handled.DefaultPrevented);
        }
    }
}
