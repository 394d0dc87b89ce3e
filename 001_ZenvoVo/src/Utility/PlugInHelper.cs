/*
 * Gives static access to the current plug-in's HTML description and size, and to the text
 * clipboard from inside the browser. CurrentPlugIn and Size are built on first read and reused
 * after that. Clipboard access goes through the window's clipboardData object. When that object is
 * absent, SetClipboardTextInCrossBrowser falls back to a hidden Flash movie.
 */
using System.Windows;
using System.Windows.Browser;
using ZenvoVo;
using ZenvoVo.Common;

namespace ZenvoVo.Utility
{
    public class PlugInHelper
    {
        static PlugInBuilder _currentPlugIn = null;
        private const string FlashMimeType = "application/x-shockwave-flash";
        private const string ClipboardFlashMovie = "clipboard.swf";
        static PlugInSize _size;
        static HtmlElement _clipboardElement;

        #region Public Properties
        public static PlugInBuilder CurrentPlugIn
        {
            get
            {
                // The builder reads the page only once, here, so later changes to the object
                // element on the page are not reflected in it.
                if (_currentPlugIn == null)
                {
                    _currentPlugIn = new PlugInBuilder();
                }
                return _currentPlugIn;
            }
        }

        public static PlugInSize Size
        {
            get
            {
                if (_size == null)
                {
                    _size = new PlugInSize();
                }
                return _size;
            }
        }

        #endregion

        #region Public Methods

        public static bool SetClipboardText(string text)
        {
            if (!HtmlPage.IsEnabled)
            {
                return false;
            }
            // Returns false without HTML access or when the window has no clipboardData. Otherwise
            // it returns the result of setData, cast to bool.
            ScriptObject clipboardData = (ScriptObject)HtmlPage.Window.GetProperty("clipboardData");
            if (clipboardData != null)
            {
                return (bool)clipboardData.Invoke("setData", "text", text);
            }
            return false;
        }

        public static bool SetClipboardTextInCrossBrowser(string text)
        {
            bool isSuccess = SetClipboardText(text);
            if (isSuccess)
            {
                return true;
            }
            // The text is URL-encoded and passed as the clipboard FlashVars value of a zero-sized
            // embed of clipboard.swf. This path returns true once the element is inserted; it
            // doesn't report whether the movie actually set the clipboard.
            string flashVar = HttpUtility.UrlEncode(text);
            HtmlElement HTMLclip = HtmlPage.Document.CreateElement("div");
            // The div is appended before its innerHTML is set. The previous call's div is removed,
            // so one at most stays in the body.
            if (_clipboardElement != null) HtmlPage.Document.Body.RemoveChild(_clipboardElement);
            _clipboardElement = HTMLclip;
            HtmlPage.Document.Body.AppendChild(HTMLclip);
            HTMLclip.SetProperty("innerHTML", "<embed src=\"" + ClipboardFlashMovie + "\" FlashVars=\"clipboard=" + flashVar + "\""
                + " width=\"0\" height=\"0\" type=\"" + FlashMimeType + "\"></embed>");
            return true;
        }

        public static string GetClipboardText()
        {
            if (!HtmlPage.IsEnabled)
            {
                return "";
            }
            // Returns an empty string without HTML access or without clipboardData. Otherwise it
            // returns getData's result cast to string.
            string text = string.Empty;
            ScriptObject clipboardData = (ScriptObject)HtmlPage.Window.GetProperty("clipboardData");
            if (clipboardData != null)
            {
                text = (string)clipboardData.Invoke("getData", "text");
            }
            else
            {
                text = "";
            }
            return text;
        }

        #endregion
    }
}
