/*
 * Holds one shared instance per provider, so switching services in the view model moves its
 * subscription between these same objects.
 */
namespace MashupImageSearch.Model
{
    public static class PhotoServices
    {
        public static IPhotoService Daum = new DaumPhotoService();
        public static IPhotoService Flickr = new FlickrPhotoService();
        public static IPhotoService Live = new LivePhotoService();
        public static IPhotoService Naver = new NaverPhotoService();
    }
}
