/*
 * Holds one photo's four settable strings: title, image, thumbnail and link.
 */
namespace MashupImageSearch.Model
{
    public class Photo
    {
        public string Title { get; set; }
        public string Url { get;set;}
        public string ThumbnailUrl { get; set; }
        public string Link { get; set; }
    }
}
