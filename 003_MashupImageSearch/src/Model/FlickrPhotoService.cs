/*
 * Searches photos by text with one asynchronous REST request and rebuilds each result's addresses
 * from the attributes of its photo element. The completion handler reads farm, server, id, secret,
 * title and owner. It then formats a small thumbnail URL, a larger image URL and a photo page URL
 * through the three private helpers. Finally it raises the shared completion event under the
 * keyword carried as user state.
 */
using System;
using System.Net;
using System.Xml.Linq;
using System.Linq;
using System.Windows.Browser;
using System.Collections.Generic;

namespace MashupImageSearch.Model
{
    public class FlickrPhotoService : PhotoServiceBase
    {
        private readonly string API_KEY = "YOUR_FLICKR_API_KEY";
        /// <summary>
        /// Both image formats take farm, server, id and secret in that order and differ only in the
        /// size suffix, _t for the thumbnail and _m for Url.
        /// </summary>
        private readonly string THUMBNAIL_IMAGEURL_FORMAT = "http://farm{0}.static.flickr.com/{1}/{2}_{3}_t.jpg";
        private readonly string ORIGINAL_IMAGEURL_FORMAT = "http://farm{0}.static.flickr.com/{1}/{2}_{3}_m.jpg";
        private readonly string PHOTO_PAGEURL_FORMAT = "http://www.flickr.com/photos/{0}/{1}";
        private readonly string SEARCH_FORMAT = "http://api.flickr.com/services/rest/?method=flickr.photos.search&api_key={0}&text={1}&per_page={2}&page={3}";

        enum PhotoTypes
        {
            Original,
            Thumbnail
        }

        private string GetThumbnailImageUrl(string farm, string server, string id, string secret)
        {
            return string.Format(THUMBNAIL_IMAGEURL_FORMAT, farm, server, id, secret);
        }

        private string GetOriginalImageUrl(string farm, string server, string id, string secret)
        {
            return string.Format(ORIGINAL_IMAGEURL_FORMAT, farm, server, id, secret);
        }

        private string GetPhotoPageUrl(string owner, string photoId)
        {
            return string.Format(PHOTO_PAGEURL_FORMAT, owner, photoId);
        }

        /// <summary>
        /// An empty or null keyword sends no request and completes at once with no photos.
        /// </summary>
        public override void SearchImageAsync(string keyword, int page, int perPage)
        {
            if(string.IsNullOrEmpty(keyword))
                { OnSearchImageCompleted(keyword, new List<Photo>()); return; }

            // Page and perPage go into the query unchanged, so paging follows whatever page number
            // the caller passes.
            var url = string.Format(SEARCH_FORMAT, API_KEY, HttpUtility.UrlEncode(keyword), perPage, page);
            var wc = new WebClient();
            wc.DownloadStringCompleted += wc_DownloadStringCompleted;
            wc.DownloadStringAsync(new Uri(url), keyword);
        }

        /// <summary>
        /// Cancelled responses raise no event, failed or empty ones are reported with no photos; a
        /// missing attribute on any photo element throws while enumerating.
        /// </summary>
        void wc_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            if (e.Cancelled) return;
            if (e.Error != null || string.IsNullOrEmpty(e.Result)) { OnSearchImageCompleted(e.UserState.ToString(), null); return; }

            var xml = XDocument.Parse(e.Result);
            if (xml == null) return;

            var photos = xml.Descendants("photo").Select(c => new { Farm = c.Attribute("farm").Value, Server = c.Attribute("server").Value, ID = c.Attribute("id").Value, Secret = c.Attribute("secret").Value, Title = c.Attribute("title").Value, Owner = c.Attribute("owner").Value });

            var list = new List<Photo>();
            foreach (var ph in photos)
            {
                // Title is copied from the attribute, while Url, ThumbnailUrl and Link are all
                // derived from the same farm, server, id, secret and owner values.
                list.Add(new Photo()
                {
                    Url = GetOriginalImageUrl(ph.Farm, ph.Server, ph.ID, ph.Secret),
                    ThumbnailUrl = GetThumbnailImageUrl(ph.Farm, ph.Server, ph.ID, ph.Secret),
                    Title = ph.Title,
                    Link = GetPhotoPageUrl(ph.Owner, ph.ID)     
                });                       
            }
           
            OnSearchImageCompleted(e.UserState.ToString(), list);           
        }
    }
}
