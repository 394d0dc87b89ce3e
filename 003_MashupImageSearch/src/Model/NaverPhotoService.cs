/*
 * Sends a paged image search for one keyword and maps each item element of the XML answer to a
 * Photo, raising the shared completion event under the keyword carried as user state.
 */
using System;
using System.Linq;
using System.Net;
using System.Windows.Browser;
using System.Xml.Linq;

namespace MashupImageSearch.Model
{
    public class NaverPhotoService : PhotoServiceBase
    {
        private readonly string API_KEY = "YOUR_NAVER_API_KEY";
        private readonly string REQUEST_FORMAT = "http://openapi.naver.com/search?key={0}&query={1}&target=image&start={2}&display={3}&sort=date";

        public override void SearchImageAsync(string keyword, int page, int perPage)
        {
            // The start index is one-based: page 3 with 18 per page gives start (3 - 1) * 18 + 1 =
            // 37.
            var url = string.Format(REQUEST_FORMAT, API_KEY, HttpUtility.UrlEncode(keyword), ((page - 1) * perPage) + 1, perPage);
            var wc = new WebClient();
            wc.DownloadStringCompleted += wc_DownloadStringCompleted;
            wc.DownloadStringAsync(new Uri(url), keyword);
        }

        /// <summary>
        /// Failed or empty responses are reported with no photos; an item missing title, link or
        /// thumbnail throws.
        /// </summary>
        void wc_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            if (e.Cancelled) return;
            if (e.Error != null || string.IsNullOrEmpty(e.Result)) { OnSearchImageCompleted(e.UserState.ToString(), null); return; }

            var xml = XDocument.Parse(e.Result);
            if (xml == null) return;

            // The item's link element fills Url, the full image address, and Link stays unset.
            var photos = from c in xml.Descendants("item")
                         select new Photo { Title = c.Element("title").Value, Url = c.Element("link").Value, ThumbnailUrl = c.Element("thumbnail").Value };

            OnSearchImageCompleted(e.UserState.ToString(), photos.ToList());
        }               
    }
}
