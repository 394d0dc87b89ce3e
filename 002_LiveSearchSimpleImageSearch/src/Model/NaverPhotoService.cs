using System;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using System.Windows.Controls;
using System.Windows.Browser;

namespace LiveSearch_SimpleImageSearch.Model
{
    /// <summary>
    /// Runs an image search against a paged XML endpoint, sorted by date, and maps each item
    /// element to a Photo. The keyword is passed as the download's user state so that the
    /// completion event reports it. Unlike LivePhotoService, it does no empty-keyword or page
    /// check.
    /// </summary>
    public class NaverPhotoService : PhotoServiceBase
    {
        #region Private Field

        private readonly string API_KEY = "YOUR_NAVER_API_KEY";
        private readonly string REQUEST_FORMAT = "http://openapi.naver.com/search?key={0}&query={1}&target=image&start={2}&display={3}&sort=date";

        #endregion

        public override void SearchImageAsync(string keyword, int page, int perPage)
        {
            // The start index counts from 1: page 2 with 18 per page gives start=19, and page 1
            // gives 1.
            string requestUrl = string.Format(REQUEST_FORMAT, API_KEY, HttpUtility.UrlEncode(keyword), (page - 1) * perPage + 1, perPage);

            WebClient wc = new WebClient();
            wc.DownloadStringCompleted += new DownloadStringCompletedEventHandler(wc_DownloadStringCompleted);
            wc.DownloadStringAsync(new Uri(requestUrl), keyword);
        }

        void wc_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            // On cancel no completion event is raised. An error or an empty body is reported with
            // no photos, so listeners are told the search ended.
            if (e.Cancelled) return;
            if (e.Error != null || string.IsNullOrEmpty(e.Result)) { OnSearchImageCompleted(e.UserState.ToString(), null); return; }

            XDocument xdoc = XDocument.Parse(e.Result);
            if (xdoc == null) return;
            var photos = from item in xdoc.Descendants("item")
                        select new Photo
                        {
                            // The item's link becomes Url and no Link is set; a missing title,
                            // link or thumbnail element stops the parse.
                            Title = item.Element("title").Value,
                            Url = item.Element("link").Value,
                            ThumbnailUrl = item.Element("thumbnail").Value
                        };

            //Invoke Event
            OnSearchImageCompleted(e.UserState.ToString(), photos.ToList());
        }
    }
}
