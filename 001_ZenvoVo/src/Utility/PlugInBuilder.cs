/*
 * Rebuilds the HTML object tag that hosts the running plug-in, so it can be edited and written out
 * again. The constructor reads the current plug-in element from the page: its id, width and height
 * attributes, and its param children, split into Params (allowed names only) and InitParams. It
 * also keeps the element's inner HTML, with param tags stripped, as the install prompt. Callers
 * may change these collections, and ToString then emits an object tag from them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Browser;
using ZenvoVo;
using ZenvoVo.Common;

namespace ZenvoVo.Utility
{
    public class PlugInBuilder
    {
       
        #region AllowParamNames

        /// <summary>
        /// Names of the param elements the constructor copies into Params. The values are empty and
        /// unused, and key matching follows GeneralStringEqualityComparer.
        /// </summary>
        static Dictionary<string, string> _allowParamNames;

        public static Dictionary<string, string> AllowParamNames
        {
            get
            {
                return _allowParamNames;
            }
        }

        static PlugInBuilder()
        {
            Dictionary<string, string> d = new Dictionary<string, string>(new GeneralStringEqualityComparer());
            d.Add("allowHtmlPopupWindow", "");
            d.Add("autoUpgrade", "");
            d.Add("background", "");
            d.Add("enablehtmlaccess", "");
            d.Add("initparams", "");
            d.Add("maxframerate", "");
            d.Add("minRuntimeVersion", "");
            d.Add("onerror", "");
            d.Add("onfullscreenchanged", "");
            d.Add("onload", "");
            d.Add("onresize", "");
            d.Add("onsourcedownloadcomplete", "");
            d.Add("onsourcedownloadprogresschanged", "");
            d.Add("source", "");
            d.Add("splashscreensource", "");
            d.Add("windowless", "");
            _allowParamNames = d;
        }
        #endregion
        #region Constructors
        public PlugInBuilder()
        {
            // All three dictionaries use the same comparer as the allow-list, so their lookups and
            // duplicate checks follow it too.
            Attributes = new Dictionary<string, string>(new GeneralStringEqualityComparer());
            Params = new Dictionary<string, string>(new GeneralStringEqualityComparer());
            InitParams = new Dictionary<string, string>(new GeneralStringEqualityComparer());
            IsRemoveHtmlComments = true;
            IsSourceAbsoluteUrl = true;
            // Without HTML access the page element can't be read, so the builder keeps only its
            // empty collections and the two flags set above.
            if (!HtmlPage.IsEnabled)
            {
                return;
            }
            // The fixed data and type attributes are always added. Id, width and height are copied
            // only when the page element has a non-empty value for them.
            Attributes.Add("data", "data:application/x-silverlight,");
            Attributes.Add("type", "application/x-silverlight-2");
            string Id = HtmlPage.Plugin.GetAttribute("id");
            string width = HtmlPage.Plugin.GetAttribute("width");
            string height = HtmlPage.Plugin.GetAttribute("height");
            if (string.IsNullOrEmpty(Id) == false && Id.Length > 0)
            {
                Attributes.Add("id", Id);
            }
            if (string.IsNullOrEmpty(width) == false && width.Length > 0)
            {
                Attributes.Add("width", width);
            }
            if (string.IsNullOrEmpty(height) == false && height.Length > 0)
            {
                Attributes.Add("height", height);
            }

            InstallPromptHtml = HtmlPage.Plugin.GetProperty("innerHTML").ToString()
                                .Replace("\n", "").Replace("\r", "").Replace("\t", "").Trim();

            int paramStartIndex;
            int paramEndIndex;
            // Each pass removes the first remaining <param ...> tag, found case-insensitively,
            // from its opening through the next >, until none are left. For example, <param name=a
            // value=1/>Get it leaves Get it.
            while (true)
            {
                paramStartIndex = InstallPromptHtml.IndexOf("<param", 0, StringComparison.OrdinalIgnoreCase);
                if (paramStartIndex < 0)
                {
                    break;
                }
                paramEndIndex = InstallPromptHtml.IndexOf(">", paramStartIndex + 1, StringComparison.OrdinalIgnoreCase);
                if (paramEndIndex < 0)
                {
                    paramEndIndex = InstallPromptHtml.Length - paramStartIndex;
                }
                InstallPromptHtml = string.Format("{0}{1}", InstallPromptHtml.Substring(0, paramStartIndex),
                                                            InstallPromptHtml.Substring(paramEndIndex + 1)).Trim();
            }

            // Only param children that have a name, a value and a tag name are read; anything else
            // is skipped.
            foreach (ScriptObject child in HtmlPage.Plugin.Children)
            {
                string name = child.GetProperty("name") as string;
                string value = child.GetProperty("value") as string;
                string tagName = child.GetProperty("tagName") as string;

                if (name == null || value == null || tagName == null || tagName.Equals("param", StringComparison.OrdinalIgnoreCase) == false)
                {
                    continue;
                }

                // initParams is split into pairs, e.g. "a=1, b=2" gives "a"->"1" and " b"->"2".
                // Keys and values are not trimmed. A value keeps any further "=". A pair with an
                // empty side is dropped, and a repeated key makes Add throw.
                if (name.Equals("initParams", StringComparison.OrdinalIgnoreCase))
                {
                    // The initParams equal: "paramName=paramValue, paramName=paramValue"
                    string[] initParams = value.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string p in initParams)
                    {
                        string[] keyValue = p.Split(new string[] { "=" }, 2, StringSplitOptions.RemoveEmptyEntries);
                        if (keyValue.Length > 1)
                        {
                            InitParams.Add(keyValue[0], keyValue[1]);
                        }
                    }
                }
                else if (AllowParamNames.ContainsKey(name))
                {
                    // Other allowed params go into Params unchanged. Names outside the allow-list
                    // are dropped, and a repeated allowed name makes Add throw.
                    Params.Add(name, value);
                }
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the collection of attributes. 
        /// It will build as the following format: Attributes.Key=Attributes.Value
        /// </summary>
        public Dictionary<string, string> Attributes
        {
            get;
            set;
        }
        
        /// <summary>
        /// Gets or sets the collection of parameters. 
        /// It will build as the following format: <param name="Params.Key" value="Params.Value" />
        /// </summary>
        public Dictionary<string, string> Params
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the collection of initial parameters that will be passed into sliverlight application. 
        /// It will build as the following format: <param name="initParams" value="initParams[0].key=initParams[0].Value, .....,initParams[n].key=initParams[n].Value" />
        /// </summary>
        public Dictionary<string, string> InitParams
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the raw HTML displayed if the plug-in is not installed.
        /// </summary>
        public string InstallPromptHtml
        {
            get;
            set;
        }

        /// <summary>
        /// Remove the html commnets.
        /// </summary>
        public bool IsRemoveHtmlComments
        {
            get;
            set;
        }

        /// <summary>
        /// Reduce the source value to absolute url.
        /// </summary>
        public bool IsSourceAbsoluteUrl
        {
            get;
            set;
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Output order is the opening object tag with Attributes, one param per Params entry, a
        /// single initParams param, the install prompt HTML, and then the closing tag. Keys and
        /// values are appended exactly as they are, without escaping.
        /// </summary>
        public override string ToString()
        {
            StringBuilder HtmlTag = new StringBuilder();
            HtmlTag.Append("<object");

            foreach (KeyValuePair<string, string> attrib in Attributes)
            {
                HtmlTag.Append(" ").Append(attrib.Key)
                                   .Append("=\"").Append(attrib.Value).Append("\"");
            }
            HtmlTag.Append(">");

            // This rewrites Params["source"] in place, so calling ToString changes the builder's
            // state. It runs before the params are written, so the new value appears in this same
            // output.
            if (IsSourceAbsoluteUrl)
            {
                ReduceSourceToAbsoluteUrl();
            }

            foreach (KeyValuePair<string, string> param in Params)
            {
                HtmlTag.Append("<param name=\"").Append(param.Key)
                                   .Append("\" value=\"").Append(param.Value).Append("\"/>");
            }

            // Pairs are joined with a bare comma, e.g. {a:1, b:2} gives value="a=1,b=2". No
            // initParams param is written when InitParams is empty.
            if (InitParams.Count > 0)
            {
                HtmlTag.Append("<param name=\"").Append("initParams").Append("\" value=\"");
                bool firstParamFlag = true;
                foreach (KeyValuePair<string, string> initParam in InitParams)
                {
                    if (firstParamFlag == true)
                    {
                        firstParamFlag = false;
                    }
                    else
                    {
                        HtmlTag.Append(",");
                    }
                    HtmlTag.Append(initParam.Key).Append("=").Append(initParam.Value);
                }
                HtmlTag.Append("\"/>");
            }


            HtmlTag.Append(this.InstallPromptHtml);
            HtmlTag.Append("</object>");
            // Line breaks and tabs are stripped from the whole result, including any inside
            // attribute values or the install prompt.
            string retHtml = HtmlTag.ToString()
                .Replace("\n", "")
                .Replace("\r", "")
                .Replace("\t", "")
                .Trim();
            // Comment removal runs on the finished tag, so comments inside the install prompt are
            // removed as well.
            if (IsRemoveHtmlComments)
            {
                retHtml = RemoveHtmlComments(retHtml);
            }

            return retHtml;
        }

        /// <summary>
        /// Only an existing source param is replaced, and it gets the absolute URI of the running
        /// package. If no source param was read from the page, none is added.
        /// </summary>
        private void ReduceSourceToAbsoluteUrl()
        {
            string href = Application.Current.Host.Source.AbsoluteUri;
            if (href.Length > 0 && Params.ContainsKey("source"))
            {
                Params["source"] = href;
            }
        }

        private string RemoveHtmlComments(string html)
        {
            // Removes comments from the first <!-- through the next -->, repeatedly. For example,
            // a<!--x-->b has its start at 1 and its end at 6, so 6-1+3 = 8 characters are removed
            // and ab remains. An opener with no closer loses only its four characters, which keeps
            // the loop finite.
            int indexOfCommentStart = 0;
            int indexOfCommentEnd = 0;
            string retHtml = html;

            while (true)
            {
                indexOfCommentStart = retHtml.IndexOf("<!--");
                if (indexOfCommentStart < 0)
                {
                    break;
                }
                indexOfCommentEnd = retHtml.IndexOf("-->", indexOfCommentStart);
                if (indexOfCommentEnd < 0)
                {
                    retHtml = retHtml.Remove(indexOfCommentStart, 4);
                }
                else
                {
                    retHtml = retHtml.Remove(indexOfCommentStart, indexOfCommentEnd - indexOfCommentStart + 3);
                }
            }
            return retHtml;
        }
        #endregion
    }
}
