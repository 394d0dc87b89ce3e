/*
 * Gives each derived photo service one completion event and a helper that raises it;
 * SearchImageAsync does nothing unless a subclass overrides it.
 */
using System.Collections.Generic;

namespace MashupImageSearch.Model
{
    public abstract class PhotoServiceBase : IPhotoService
    {
        public virtual void SearchImageAsync(string keyword, int page, int perPage)
        {
        }

        public event PhotoSearchEventHandler SearchImageCompleted;

        public void OnSearchImageCompleted(string keyword, List<Photo> photos)
        {
            // With no subscribers the results are dropped.
            if (SearchImageCompleted != null)
                SearchImageCompleted(keyword, photos);
        }
    }
}
