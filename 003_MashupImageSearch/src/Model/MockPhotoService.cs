/*
 * Supplies a photo service that answers every search with the same fixed list of photos, each
 * built only from a thumbnail URL. The search arguments are ignored, and the result is raised
 * through the base class's OnSearchImageCompleted before SearchImageAsync returns, so subscribers
 * must be attached before the call and run on the caller's thread.
 */
using System.Windows;
using System.Windows.Browser;
using System.Collections.Generic;

namespace MashupImageSearch.Model
{
    public class MockPhotoService : PhotoServiceBase
    {
        /// <summary>
        /// Returns the same 18 photos whatever keyword, page or perPage is passed, so paging yields
        /// identical results on every page.
        /// </summary>
        public override void SearchImageAsync(string keyword, int page, int perPage)
        {

            List<Photo> list = new List<Photo>();
            list.Add(new Photo() { ThumbnailUrl = "http://imgnews.naver.com/image/thumb120/038/2009/01/17/1992662.jpg" });
            list.Add(new Photo() { ThumbnailUrl = "http://imgnews.naver.com/image/thumb120/015/2009/01/16/2036516.jpg" });
            list.Add(new Photo() { ThumbnailUrl = "http://imgnews.naver.com/image/thumb120/144/2009/01/16/86372.jpg" });
            list.Add(new Photo() { ThumbnailUrl = "http://imgnews.naver.com/image/thumb120/079/2009/01/16/2024454.jpg" });
            list.Add(new Photo() { ThumbnailUrl = "http://imgnews.naver.com/image/thumb120/022/2009/01/16/2015499.jpg" });
            list.Add(new Photo() { ThumbnailUrl = "http://imgnews.naver.com/image/thumb120/073/2009/01/16/1983433.jpg" });
            list.Add(new Photo() { ThumbnailUrl = "http://imgnews.naver.com/image/thumb120/011/2009/01/16/1988531.jpg" });

            // Repeats the first seven thumbnails in the same order, so the list holds duplicate
            // URLs.
            list.Add(new Photo() { ThumbnailUrl = "http://imgnews.naver.com/image/thumb120/038/2009/01/17/1992662.jpg" });
            list.Add(new Photo() { ThumbnailUrl = "http://imgnews.naver.com/image/thumb120/015/2009/01/16/2036516.jpg" });
            list.Add(new Photo() { ThumbnailUrl = "http://imgnews.naver.com/image/thumb120/144/2009/01/16/86372.jpg" });
            list.Add(new Photo() { ThumbnailUrl = "http://imgnews.naver.com/image/thumb120/079/2009/01/16/2024454.jpg" });
            list.Add(new Photo() { ThumbnailUrl = "http://imgnews.naver.com/image/thumb120/022/2009/01/16/2015499.jpg" });
            list.Add(new Photo() { ThumbnailUrl = "http://imgnews.naver.com/image/thumb120/073/2009/01/16/1983433.jpg" });
            list.Add(new Photo() { ThumbnailUrl = "http://imgnews.naver.com/image/thumb120/011/2009/01/16/1988531.jpg" });

            // Adds only the first four again, bringing the total to 7 + 7 + 4 = 18 items.
            list.Add(new Photo() { ThumbnailUrl = "http://imgnews.naver.com/image/thumb120/038/2009/01/17/1992662.jpg" });
            list.Add(new Photo() { ThumbnailUrl = "http://imgnews.naver.com/image/thumb120/015/2009/01/16/2036516.jpg" });
            list.Add(new Photo() { ThumbnailUrl = "http://imgnews.naver.com/image/thumb120/144/2009/01/16/86372.jpg" });
            list.Add(new Photo() { ThumbnailUrl = "http://imgnews.naver.com/image/thumb120/079/2009/01/16/2024454.jpg" });

            // Reports a fixed keyword literal rather than the keyword argument, so handlers see
            // this literal, not the caller's keyword.
            OnSearchImageCompleted("테스트", list);
            
        }
    }
}
