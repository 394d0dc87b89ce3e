/*
 * Returns a fixed set of Photo objects without any network call, for use when no HTML page is
 * present. SearchImageAsync ignores its keyword, page and size, and raises the completion event
 * before it returns, always with the same keyword literal. Only ThumbnailUrl is filled; Title,
 * Link and Url stay null.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Browser;

namespace LiveSearch_SimpleImageSearch.Model
{
    public class MockPhotoService : PhotoServiceBase
    {
        /// <summary>
        /// The 18 entries repeat a short run of thumbnails, and 18 matches the view model's
        /// PER_PAGE.
        /// </summary>
        public override void SearchImageAsync(string keyword, int page, int perPage)
        {
            List<Photo> list = new List<Photo>();
            list.Add(new Photo { ThumbnailUrl = "http://imgnews.naver.com/image/thumb120/038/2009/01/17/1992662.jpg" });
            list.Add(new Photo { ThumbnailUrl = "http://imgnews.naver.com/image/thumb120/015/2009/01/16/2036516.jpg" });
            list.Add(new Photo { ThumbnailUrl = "http://imgnews.naver.com/image/thumb120/144/2009/01/16/86372.jpg" });
            list.Add(new Photo { ThumbnailUrl = "http://imgnews.naver.com/image/thumb120/079/2009/01/16/2024454.jpg" });
            list.Add(new Photo { ThumbnailUrl = "http://imgnews.naver.com/image/thumb120/022/2009/01/16/2015499.jpg" });
            list.Add(new Photo { ThumbnailUrl = "http://imgnews.naver.com/image/thumb120/073/2009/01/16/1983433.jpg" });
            list.Add(new Photo { ThumbnailUrl = "http://imgnews.naver.com/image/thumb120/011/2009/01/16/1988531.jpg" });
            list.Add(new Photo { ThumbnailUrl = "http://imgnews.naver.com/image/thumb120/038/2009/01/17/1992662.jpg" });
            list.Add(new Photo { ThumbnailUrl = "http://imgnews.naver.com/image/thumb120/015/2009/01/16/2036516.jpg" });
            list.Add(new Photo { ThumbnailUrl = "http://imgnews.naver.com/image/thumb120/144/2009/01/16/86372.jpg" });
            list.Add(new Photo { ThumbnailUrl = "http://imgnews.naver.com/image/thumb120/079/2009/01/16/2024454.jpg" });
            list.Add(new Photo { ThumbnailUrl = "http://imgnews.naver.com/image/thumb120/022/2009/01/16/2015499.jpg" });
            list.Add(new Photo { ThumbnailUrl = "http://imgnews.naver.com/image/thumb120/073/2009/01/16/1983433.jpg" });
            list.Add(new Photo { ThumbnailUrl = "http://imgnews.naver.com/image/thumb120/011/2009/01/16/1988531.jpg" });
            list.Add(new Photo { ThumbnailUrl = "http://imgnews.naver.com/image/thumb120/038/2009/01/17/1992662.jpg" });
            list.Add(new Photo { ThumbnailUrl = "http://imgnews.naver.com/image/thumb120/015/2009/01/16/2036516.jpg" });
            list.Add(new Photo { ThumbnailUrl = "http://imgnews.naver.com/image/thumb120/144/2009/01/16/86372.jpg" });
            list.Add(new Photo { ThumbnailUrl = "http://imgnews.naver.com/image/thumb120/079/2009/01/16/2024454.jpg" });

            // This keyword matches the literal the view model's mock timer searches for. The
            // completion event is raised on the caller's thread, so subscribers must be attached
            // before the call.
            OnSearchImageCompleted("테스트", list);
        }
    }
}
