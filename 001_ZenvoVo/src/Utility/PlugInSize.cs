/*
 * Reads and writes the width and height attributes of the HTML element hosting the plugin as
 * GridLength values. The constructor reads both attributes once, or uses zero when the HTML bridge
 * is disabled; the setters store the new value and write it back to the page at once. Two static
 * methods convert between HTML length strings and GridLength.
 */
using System.Windows;
using System.Windows.Browser;
using System;

namespace ZenvoVo.Utility
{
    public class PlugInSize
    {
        private GridLength _width;
        private GridLength _height;

        public PlugInSize()
        {
            if (!HtmlPage.IsEnabled)
            {
                _width = new GridLength(0);
                _height = new GridLength(0);
                return;
            }
            var width = HtmlPage.Plugin.GetAttribute("width");
            var height = HtmlPage.Plugin.GetAttribute("height");

            _width = HtmlLengthToGridLength(width);
            _height = HtmlLengthToGridLength(height);
        }


        /// <summary>
        /// Empty gives Auto, a percentage gives a star value, and anything else is read as whole
        /// pixels after dropping "px" or "pt". Examples: "50%" gives 0.5*, "300px" gives 300, and
        /// "12pt" gives 12 pixels, since the unit is only removed. int.Parse throws on other text
        /// such as "50.5%".
        /// </summary>
        public static GridLength HtmlLengthToGridLength(string length)
        {
            GridLength lenInGrid;
            if (string.IsNullOrEmpty(length))
            {
                lenInGrid = new GridLength(1, GridUnitType.Auto);
            }
            else if (length.Contains("%"))
            {
                int number = int.Parse(length.Substring(0, length.Length - 1));
                lenInGrid = new GridLength(number / 100.0, GridUnitType.Star);
            }
            else
            {
                length = length.Replace("px", "").Replace("pt", "");
                int pixel = int.Parse(length);
                lenInGrid = new GridLength(pixel);
            }

            return lenInGrid;
        }

        /// <summary>
        /// Auto is written as "100%", a star value as a rounded percentage (0.5* gives "50%"), and
        /// a pixel value as its number with no unit. An empty attribute read as Auto therefore
        /// comes back as "100%".
        /// </summary>
        public static string GridLengthToHtmlLength(GridLength length)
        {
            string lenInHtml = "";
            if (length.IsAuto)
            {
                lenInHtml = "100%";
            }
            else if (length.IsStar)
            {
                lenInHtml = string.Format("{0}%", Convert.ToInt32(length.Value * 100));
            }
            else
            {
                lenInHtml = length.Value.ToString();
            }
            return lenInHtml;
        }

        public GridLength Width
        {
            get { return _width; }
            set 
            { 
                _width = value;
                HtmlPage.Plugin.SetAttribute("width", GridLengthToHtmlLength(value));
            }
        }

        public GridLength Height
        {
            get { return _height; }
            set
            { 
                _height = value;
                HtmlPage.Plugin.SetAttribute("height", GridLengthToHtmlLength(value));
            }
        }
    }
}
