using System.Collections.Generic;

namespace LiveSearch_SimpleImageSearch.Model
{
    /// <summary>
    /// Providers implement only SearchImageAsync and report every result through
    /// OnSearchImageCompleted.
    /// </summary>
    public abstract class PhotoServiceBase : IPhotoService
    {
        #region IPhotoService 멤버

        public abstract void SearchImageAsync(string keyword, int page, int perPage);

        private event PhotoSearchEventHandler searchImageCompleted;
        public event PhotoSearchEventHandler SearchImageCompleted
        {
            add { searchImageCompleted += value; }
            remove { searchImageCompleted -= value; }
        }

        #endregion

        /// <summary>
        /// Without subscribers the results are dropped. The keyword is passed back so listeners can
        /// tell which search finished.
        /// </summary>
        public void OnSearchImageCompleted(string keyword, List<Photo> photos)
        {
            if (searchImageCompleted != null)
                searchImageCompleted(keyword, photos);
        }
    }
}
