using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using System.Windows.Controls;
using System.Windows.Browser;
using System.Diagnostics;

namespace LiveSearch_SimpleImageSearch.Model
{
    /// <summary>
    /// Searches images over HTTP and turns the XML reply into Photo objects. SearchImageAsync
    /// builds a paged request URL and starts a download on a new WebClient, passing the keyword
    /// along as the user state. The completion handler parses the reply, keeps only JPEG and PNG
    /// results, and raises the base class's completion event with the keyword the request was made
    /// for.
    /// </summary>
    public class LivePhotoService : PhotoServiceBase
    {
        #region Private Field

        private readonly string APP_ID = "YOUR_LIVE_SEARCH_APP_ID";

        #endregion

        public override void SearchImageAsync(string keyword, int page, int perPage)
        {
            // An empty keyword sends no request and completes at once with no photos.
            if (string.IsNullOrEmpty(keyword)) { OnSearchImageCompleted(keyword, new List<Photo>()); return; }
            // This check comes after the empty-keyword return, so an empty keyword with page 0
            // completes rather than throwing.
            if (page < 1) throw new ArgumentOutOfRangeException("page should be bigger than 0");

            string requestformat = "http://api.search.live.net/xml.aspx?AppId={0}&Query={1}&Sources=Image&Version=2.0&Market=en-us&Adult=Moderate&Image.Count={2}&Image.Offset={3}";
            // The offset counts from 0: page 3 with 18 per page gives Image.Offset=36.
            string requestUrl = string.Format(requestformat, APP_ID,
                                               HttpUtility.UrlEncode(keyword), perPage,
                                               (page - 1) * perPage);

            // Each call uses its own WebClient, so overlapping searches keep separate callbacks.
            WebClient wc = new WebClient();
            wc.DownloadStringCompleted += new DownloadStringCompletedEventHandler(wc_DownloadStringCompleted);
            // The keyword travels as UserState so the result is tagged with the keyword it was
            // requested for, not with the latest one.
            wc.DownloadStringAsync(new Uri(requestUrl), keyword);
        }

        private List<Photo> XmlToImages(string xml)
        {
            XDocument xdoc = XDocument.Parse(xml);
            if (xdoc == null) return null;

            XNamespace mms = "http://schemas.microsoft.com/LiveSearch/2008/04/XML/multimedia";
            // A result is kept only if its thumbnail's ContentType is exactly image/jpeg or
            // image/png; others are dropped.
            var photo = from thumb in xdoc.Descendants(mms + "ImageResult")
                        where thumb.Element(mms + "Thumbnail").Element(mms + "ContentType").Value == "image/jpeg"
                              || thumb.Element(mms + "Thumbnail").Element(mms + "ContentType").Value == "image/png"
                        select new Photo
                        {
                            // The Url element becomes Link, and MediaUrl becomes Url, the
                            // full-size image address.
                            Title = thumb.Element(mms + "Title").Value,
                            Link = thumb.Element(mms + "Url").Value,
                            Url = thumb.Element(mms + "MediaUrl").Value,
                            ThumbnailUrl = thumb.Element(mms + "Thumbnail").Element(mms + "Url").Value
                        };

            return photo.ToList();
        }

        void wc_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            // A cancelled download raises no completion event, so IsSearching in the view model
            // stays set.
            if (e.Cancelled) return;

            // Errors go to debug output and are reported with no photos, so listeners are told the
            // search ended.
            if (e.Error != null)
            {
                Debug.WriteLine(e.Error.Message);
                OnSearchImageCompleted(e.UserState.ToString(), null);
            }
            else
            {
                List<Photo> list = XmlToImages(e.Result);

                //Invoke Event
                OnSearchImageCompleted(e.UserState.ToString(), list);
            }
        }
    }
}
