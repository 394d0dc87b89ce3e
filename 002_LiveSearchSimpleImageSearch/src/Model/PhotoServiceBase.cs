/*
 * Holds the completion event for every photo service; subclasses start a search and call
 * OnSearchImageCompleted to report it.
 */
using System.Collections.Generic;

namespace LiveSearch_SimpleImageSearch.Model
{
    public abstract class PhotoServiceBase : IPhotoService
    {
        #region IPhotoService 멤버

        public abstract void SearchImageAsync(string keyword, int page, int perPage);

        public event PhotoSearchEventHandler SearchImageCompleted;

        #endregion

        /// <summary>
        /// Public so any code can raise the event; it does nothing when no handler is attached.
        /// </summary>
        public void OnSearchImageCompleted(string keyword, List<Photo> photos)
        {
            if (SearchImageCompleted != null)
                SearchImageCompleted(keyword, photos);
        }
    }
}
