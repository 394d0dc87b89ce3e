/*
 * Builds a paged image search request for one keyword, downloads the XML answer asynchronously and
 * turns each item element into a Photo, dropping items whose thumbnail URL has no dot or ends in a
 * gif extension. The keyword travels as the download's user state, so the completion handler can
 * report results under the keyword that started them through OnSearchImageCompleted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Windows.Browser;
using System.Xml.Linq;

namespace MashupImageSearch.Model
{
    public class DaumPhotoService : PhotoServiceBase
    {
        private readonly string API_KEY = "YOUR_DAUM_API_KEY";
        private readonly string REQUEST_URL_FORMAT = "http://apis.daum.net/search/image?apikey={0}&q={1}&result={2}&pageno={3}&sort=0&output=xml";
        public override void SearchImageAsync(string keyword, int page, int perPage)
        {
            // Caps the page size at 20: the view model's 18 passes unchanged, while a request for
            // 30 becomes 20.
            perPage = Math.Min(perPage, 20);

            var url = string.Format(REQUEST_URL_FORMAT, API_KEY, HttpUtility.UrlEncode(keyword), perPage, page);
            var wc = new WebClient();
            wc.DownloadStringCompleted += wc_DownloadStringCompleted;
            wc.DownloadStringAsync(new Uri(url), keyword);
        }

        /// <summary>
        /// Failed or empty responses are reported with no photos; an item missing any of the four
        /// elements throws.
        /// </summary>
        void wc_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            if (e.Cancelled) return;
            if (e.Error != null || string.IsNullOrEmpty(e.Result)) { OnSearchImageCompleted(e.UserState.ToString(), null); return; }

            var xml = XDocument.Parse(e.Result);
            if (xml == null) return;

            var photos = from c in xml.Descendants("item")
                         select new Photo { Title = c.Element("title").Value, Link = c.Element("link").Value, Url = c.Element("image").Value, ThumbnailUrl = c.Element("thumbnail").Value };

            var photoList = new List<Photo>();
            foreach (var photo in photos)
            {
                // The extension is whatever follows the last dot, compared without case: "a/b.GIF"
                // gives "GIF" and is skipped, while "a/b.jpg?x=1" gives "jpg?x=1" and is kept.
                var ind = photo.ThumbnailUrl.LastIndexOf(".");
                if (ind == -1) continue;

                var ext = photo.ThumbnailUrl.Substring(ind + 1);
                if (ext.ToLower().CompareTo("gif") == 0) continue;                
                
                photoList.Add(photo);
            }

           
            OnSearchImageCompleted(e.UserState.ToString(), photoList);    
        }               
    }
}
