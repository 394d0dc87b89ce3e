/*
 * Queries an image search endpoint for one keyword, turning page and page size into a result
 * offset, and parses the namespaced XML answer into Photo objects. Only results whose thumbnail
 * content type is JPEG or PNG are kept. The keyword is passed as the download's user state so the
 * handler reports each result set under the keyword that requested it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Windows.Browser;
using System.Xml.Linq;

namespace MashupImageSearch.Model
{
    public class LivePhotoService : PhotoServiceBase
    {
        private readonly string APP_ID = "YOUR_LIVE_SEARCH_APP_ID";
         
        public override void SearchImageAsync(string keyword, int page, int perPage)
        {
            // An empty keyword sends no request and completes at once with no photos.
            if (string.IsNullOrEmpty(keyword))
                { OnSearchImageCompleted(keyword, new List<Photo>()); return; }

            // Pages start at 1; zero or a negative page would give a negative offset, so it is
            // rejected before any request is made.
            if (page < 1) throw new ArgumentOutOfRangeException("page should be bigger than 0");

            var request = "http://api.search.live.net/xml.aspx?AppId={0}&Query={1}&Sources=Image&Version=2.0&Market=en-us&Adult=Moderate&Image.Count={2}&Image.Offset={3}";
            // The offset counts skipped results: page 3 with 18 per page gives (3 - 1) * 18 = 36.
            var url = string.Format(request, APP_ID, HttpUtility.UrlEncode(keyword), perPage, (page - 1) * perPage);
            WebClient wc = new WebClient();
            wc.DownloadStringCompleted += wc_DownloadStringCompleted;
            wc.DownloadStringAsync(new Uri(url), keyword);
        }
                
        #region Private Methods

        private List<Photo> XmlToImages(string xml)
        {
            XDocument xmlDoc = XDocument.Parse(xml);
            if (xmlDoc == null) return null;

            XNamespace mms = "http://schemas.microsoft.com/LiveSearch/2008/04/XML/multimedia";

            // Every ImageResult must have its Thumbnail and ContentType children. The query runs
            // inside ToList below, so a missing element throws there rather than at this line.
            var results = from thumb in xmlDoc.Descendants(mms + "ImageResult")
                           where thumb.Element(mms + "Thumbnail").Element(mms + "ContentType").Value == "image/jpeg"
                           || thumb.Element(mms + "Thumbnail").Element(mms + "ContentType").Value == "image/png"
                           select new Photo()
                           {
                               Title = thumb.Element(mms + "Title").Value,
                               Link = thumb.Element(mms + "Url").Value,
                               Url = thumb.Element(mms + "MediaUrl").Value,
                               ThumbnailUrl = thumb.Element(mms + "Thumbnail").Element(mms + "Url").Value                               
                           };

            return results.ToList();
        }

        /// <summary>
        /// Errors are written to debug output and reported with no photos, so the caller leaves the
        /// searching state.
        /// </summary>
        void wc_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            if (e.Cancelled)
                return;

            if (e.Error != null)
            {
                Debug.WriteLine(e.Error.Message);
                OnSearchImageCompleted(e.UserState.ToString(), null);
            }
            else
            {
                // A response with no matching results gives an empty list, which the view model
                // treats as success rather than failure.
                var photos = XmlToImages(e.Result);
                OnSearchImageCompleted(e.UserState.ToString(), photos);
            }
        }
        #endregion
    }
}
