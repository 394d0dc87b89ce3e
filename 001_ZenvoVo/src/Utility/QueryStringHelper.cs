/*
 * Splits a URL into a base part and a dictionary of decoded query parameters, and joins them back
 * into a string or Uri. ParseUrl fills the dictionary, callers may change it or BaseUrl, and
 * ToString writes BaseUrl followed by each pair, encoding values when UseUrlEncode is set.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Browser;

namespace ZenvoVo.Utility
{
    ///<remarks>
    /// http://localhost:9999/storeService.aspx?method=UpdateUser&id=1&username=test&pwd=123
    /// </remarks>
    public class QueryStringHelper
    {
        public QueryStringHelper()
        {
            QueryString = new Dictionary<string, string>();
            // Values are encoded on output by default; keys are never encoded.
            UseUrlEncode = true;
        }

        /// <summary>
        /// All in one.
        /// </summary>
        /// <param name="url"></param>
        public QueryStringHelper(string url)
            : this()
        { 
            ParseUrl(url);
        }

        /// <summary>
        /// Servering url "http://localhost:9999/storeService.aspx"
        /// Sample:BaseUrl="http://localhost:9999/storeService.aspx"
        /// Do not include query string parameters in BaseUrl property.
        /// </summary>
        public string BaseUrl { get; set; }

        public Dictionary<string, string> QueryString { get; private set; }

        public bool UseUrlEncode { get; set; }

        /// <summary>
        /// Pairs are added to the existing dictionary without clearing it, so a key already
        /// present, or repeated in the URL, makes Dictionary.Add throw.
        /// </summary>
        public void ParseUrl(string url)
        {
            // A URL with no "?" becomes BaseUrl whole and adds no parameters.
            int index = url.IndexOf("?");
            if (index == -1)
            {
                BaseUrl = url;
                return;
            }
            BaseUrl = url.Substring(0, index);
            // The query is split first and each key and value decoded, so an encoded "&" or "="
            // stays in its value.
            string temp = url.Substring(index + 1);
            string[] arPara = temp.Split(new[] { "&" }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var para in arPara)
            {
                string[] array = para.Split(new[]{"="}, StringSplitOptions.None);
                // Parts with no "=" are dropped; for "a=1=2" only "1", the text between the first
                // two signs, is kept as the value.
                if (array.Length > 1)
                {
                    QueryString.Add(HttpUtility.UrlDecode(array[0]), HttpUtility.UrlDecode(array[1]));
                }
            }
        }

        public Uri BuildUri()
        {
            // RelativeOrAbsolute lets a BaseUrl without a scheme become a relative Uri.
            return new Uri(ToString(), UriKind.RelativeOrAbsolute);
        }

        /// <summary>
        /// Example: BaseUrl "page.aspx" with id "1" and name "a&amp;b" gives
        /// "page.aspx?id=1&amp;name=a%26b" when encoding.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(BaseUrl);
            if (QueryString.Count > 0)
            {
                int index = 0;
                foreach (var item in QueryString)
                {
                    // The first pair is preceded by "?" and every later one by "&"; with no pairs
                    // the result is BaseUrl alone.
                    if (index == 0)
                    {
                        sb.Append("?");
                    }
                    else
                    {
                        sb.Append("&");
                    }
                    index++;
                    sb.Append(item.Key).Append("=");
                    if (UseUrlEncode)
                    {
                        sb.Append(HttpUtility.UrlEncode(item.Value));
                    }
                    else
                    {
                        sb.Append(item.Value);
                    }
                }
            }
            return sb.ToString();
        }
    }
}
