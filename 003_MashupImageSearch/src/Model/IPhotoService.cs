/*
 * Photo search started asynchronously, whose keyword and photos come back through
 * SearchImageCompleted.
 */
using System.Collections.Generic;

namespace MashupImageSearch.Model
{
    public delegate void PhotoSearchEventHandler(string keyword, List<Photo> photos);

    public interface IPhotoService
    {
        void SearchImageAsync(string keyword, int page, int perPage);
        event PhotoSearchEventHandler SearchImageCompleted;
    }
}
