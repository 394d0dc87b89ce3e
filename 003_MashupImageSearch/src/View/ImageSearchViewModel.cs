/*
 * Drives the image search screen: commands from SearchCommands call into this view model, which
 * asks the current photo service for a page of results and merges the photos from the completion
 * event into Photos. Paging state lives in CurrentPage and LastKeyword; Search reads it and the
 * completion handler updates it, while IsSearching brackets each request. Picking a large image
 * loads it as a BitmapImage whose download progress drives the progress bar and message. Link
 * commands open only absolute http or https addresses in a new browser window.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using MashupImageSearch.Model;
using System.Diagnostics;
using System.Windows.Browser;
using System.Windows.Threading;
using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace MashupImageSearch.View
{
    public class ImageSearchViewModel : ViewModel
    {
        public enum ServiceTypes
        {
            LiveSearch,
            Flickr,
            Daum,
            Naver
        }

        public ServiceTypes LastServiceType { get; set; }

        /// <summary>
        /// The current provider; this view model's completion handler is attached to exactly one
        /// service at a time.
        /// </summary>
        private IPhotoService _photoService { get; set; }

        /// <summary>
        /// Page size sent with each request; a provider may cap it, as DaumPhotoService does at 20.
        /// </summary>
        public readonly int PER_PAGE = 18;

        /// <summary>
        /// Derived from IsSearching, whose setter raises change notification for both names.
        /// </summary>
        public bool CanSearch
        {
            get
            {
                return !IsSearching;
            }
        }

        private string _selectedPhotoUrl;
        public string SelectedPhotoUrl
        {
            get
            {
                return _selectedPhotoUrl;
            }
            set
            {
                _selectedPhotoUrl = value;
                
               
                // A null, relative or malformed address makes the Uri constructor throw, and the
                // image is then cleared rather than left on the previous photo.
                try
                {
                    SelectedPhoto = new BitmapImage(new Uri(_selectedPhotoUrl, UriKind.Absolute));
                }
                catch{
                    SelectedPhoto = null;
                }

                OnPropertyChanged("SelectedPhotoUrl");
            }
        }

        private BitmapImage _selectedPhoto;
        public BitmapImage SelectedPhoto
        {
            get
            {
                return _selectedPhoto;
            }
            set
            {
                // The progress handler moves from the old image to the new one, so only the
                // displayed image updates the progress bar.
                if (_selectedPhoto != null)
                {
                    _selectedPhoto.DownloadProgress -= _selectedPhoto_DownloadProgress;
                }
                
                _selectedPhoto = value;
                if (_selectedPhoto != null)
                {
                    _selectedPhoto.DownloadProgress += _selectedPhoto_DownloadProgress;
                }
                OnPropertyChanged("SelectedPhoto");
            }
        }

        private double _downloadProgress;
        public double DownloadProgress
        {
            get
            {
                return _downloadProgress;
            }
            set
            {
                _downloadProgress = value;
                OnPropertyChanged("DownloadProgress");
            }
        }

        private Visibility _progressVisible = Visibility.Collapsed;
        public Visibility ProgressVisible
        {
            get
            {
                return _progressVisible;
            }
            set
            {
                _progressVisible = value;
                OnPropertyChanged("ProgressVisible");
            }
        }

        private string _message;
        public string Message
        {
            get
            {
                return _message;
            }
            set
            {
                _message = value;
                OnPropertyChanged("Message");
            }
        }

        private bool _isSearching = false;
        public bool IsSearching
        {
            get
            {
                return _isSearching;
            }
            set
            {
                _isSearching = value;
                OnPropertyChanged("IsSearching", "CanSearch");
            }
        }

        public int CurrentPage { get; set; }
        public string LastKeyword { get; set; }

        public ObservableCollection<Photo> Photos { get; set; }

        private string _searchText;
        public string SearchText
        {
            get
            {
                return _searchText;
            }
            set
            {
                _searchText = value;
                OnPropertyChanged("SearchText");
            }
        }

        #region Public Methods         
        public ImageSearchViewModel()
        {
            InitProperties();
            Register();
        }
             

        /// <summary>
        /// Repeating the last successful keyword asks for the next page, and any other keyword
        /// starts at page 1. LastKeyword changes only when results arrive, so searching "cat" twice
        /// before the first answer sends page 1 both times. CanSearch is not checked here.
        /// </summary>
        public void Search(string keyword)
        {
            if (LastKeyword == keyword)
            {
                CurrentPage += 1;
            }
            else
            {
                CurrentPage = 1;
            }
            IsSearching = true;
            _photoService.SearchImageAsync(keyword, this.CurrentPage, PER_PAGE);
        }
        #endregion

        #region Event Handling 

        void _selectedPhoto_DownloadProgress(object sender, DownloadProgressEventArgs e)
        {
            try
            {
                // At 100 the bar is reset and hidden; below that, for example at 42, Message reads
                // "42%" and the bar shows.
                if (e.Progress >= 100)
                {
                    DownloadProgress = 0;
                    Message = "";
                    ProgressVisible = Visibility.Collapsed;       
                }
                else
                {
                    DownloadProgress = e.Progress;
                    Message = String.Format("{0}%", e.Progress);
                    ProgressVisible = Visibility.Visible;
                }
            }
            catch (Exception ex) { 
                Debug.WriteLine(ex.Message); }
        }
        

        void NavigateOriginalImage_Executed(object sender, ZenvoVo.CommandPattern.ExecutedEventArgs e)
        {
            var url = (string)e.Parameter;
            // Only non-empty absolute http or https addresses are opened, each in a new browser
            // window.
            if (string.IsNullOrEmpty(url)) return;

            var uri = new Uri(url);
            if (!IsWebUri(uri)) return;

            HtmlPage.Window.Navigate(uri, "_blank");             
        }

        /// <summary>
        /// The old service is unsubscribed first so results from it cannot reach this view model
        /// after switching, and the search it held is ended.
        /// </summary>
        void ChangeService_Executed(object sender, ZenvoVo.CommandPattern.ExecutedEventArgs e)
        {
            if (_photoService != null)
            {
                _photoService.SearchImageCompleted -= _photoService_SearchImageCompleted;
            }
            IsSearching = false;

            // Any value outside the listed cases falls back to the Live service.
            switch ((ServiceTypes)e.Parameter)
            {                 
                case ServiceTypes.Flickr:
                    _photoService = PhotoServices.Flickr;
                    break;
                case ServiceTypes.Daum:
                    _photoService = PhotoServices.Daum;
                    break;
                case ServiceTypes.Naver:
                    _photoService = PhotoServices.Naver;
                    break;
                case ServiceTypes.LiveSearch:
                default:
                    _photoService = PhotoServices.Live;
                    break;
                    
            }
          
            if (_photoService != null)
            {
                _photoService.SearchImageCompleted += _photoService_SearchImageCompleted;
            }
            // Resetting paging makes the next search start at page 1, and because LastKeyword
            // becomes empty, its results clear the old photos.
            InitSearch();
        }

        void ShowLargeImage_Executed(object sender, ZenvoVo.CommandPattern.ExecutedEventArgs e)
        {
            Message = "";
            // Message is cleared before the new image starts loading, so its progress text
            // replaces any earlier one.
            SelectedPhotoUrl = (string)e.Parameter;
        }

        void Navigate_Executed(object sender, ZenvoVo.CommandPattern.ExecutedEventArgs e)
        {
            string url = (string)e.Parameter;
            if (string.IsNullOrEmpty(url)) return;

            var uri = new Uri(url, UriKind.Absolute);
            if (!IsWebUri(uri)) return;

            System.Windows.Browser.HtmlPage.Window.Navigate(uri, "_blank");             
        }
                
        void Search_Executed(object sender, ZenvoVo.CommandPattern.ExecutedEventArgs e)
        {
            Search((string)e.Parameter);                
        }

        void _photoService_SearchImageCompleted(string keyword, List<Photo> photos)
        {  
            // Results for a new keyword replace the list; results for the same keyword are added
            // to what is shown.
            if (LastKeyword != keyword)
            {
                Photos.Clear();
            }

            // A null list is a failed search: searching ends with a message.
            if (photos == null) { IsSearching = false; Message = "검색에 실패했습니다."; return; }
            // Each photo goes in at index 0, so a batch appears reversed and later pages sit above
            // earlier ones: [A, B, C] shows C, B, A, then page two [D, E] makes E, D, C, B, A.
            foreach (Photo photo in photos)
            {
                Photos.Insert(0, photo);
            }

            // This is set only on success. After a failed first search the same keyword is asked
            // for at page 1 again, while a failure on a later page still advances to the next page
            // number.
            LastKeyword = keyword;
            IsSearching = false;
        }

        /// <summary>
        /// Runs once, because the timer is stopped first; it issues a fixed search for 30 results
        /// and selects a sample image while App.IsBlend is set.
        /// </summary>
        void _timerMock_Tick(object sender, EventArgs e)
        {
            (sender as DispatcherTimer).Stop();
            this._photoService.SearchImageAsync("테스트",1,30);
            SelectedPhotoUrl = "http://imgnews.naver.com/image/011/2009/01/16/psi1204200901161148270.jpg";
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Each constructed view model adds its own handlers to the shared static commands.
        /// </summary>
        private void Register()
        {
            SearchCommands.Search.Executed += new EventHandler<ZenvoVo.CommandPattern.ExecutedEventArgs>(Search_Executed);            
            SearchCommands.Navigate.Executed += new EventHandler<ZenvoVo.CommandPattern.ExecutedEventArgs>(Navigate_Executed);
            SearchCommands.ShowLargeImage.Executed += new EventHandler<ZenvoVo.CommandPattern.ExecutedEventArgs>(ShowLargeImage_Executed);
            SearchCommands.ChangeService.Executed += new EventHandler<ZenvoVo.CommandPattern.ExecutedEventArgs>(ChangeService_Executed);
            SearchCommands.NavigateOriginalImage.Executed += new EventHandler<ZenvoVo.CommandPattern.ExecutedEventArgs>(NavigateOriginalImage_Executed);
        }

        private static bool IsWebUri(Uri uri)
        {
            return uri.IsAbsoluteUri
                && (string.Equals(uri.Scheme, "http", StringComparison.OrdinalIgnoreCase)
                    || string.Equals(uri.Scheme, "https", StringComparison.OrdinalIgnoreCase));
        }

        private void InitSearch()
        {
            CurrentPage = 0;
            LastKeyword = "";
        }

        private void InitProperties()
        {
            // With App.IsBlend set, a MockPhotoService and a one-shot timer supply sample data.
            // Otherwise a new LivePhotoService is used, which is a separate instance from
            // PhotoServices.Live.
            if (App.IsBlend)
            {                 
                _photoService = new MockPhotoService();
                _photoService.SearchImageCompleted += _photoService_SearchImageCompleted;
                var _timerMock = new DispatcherTimer();
                _timerMock.Tick += new EventHandler(_timerMock_Tick);
                _timerMock.Start();
            }
            else
            {
                _photoService = new LivePhotoService();
                _photoService.SearchImageCompleted += new PhotoSearchEventHandler(_photoService_SearchImageCompleted);
            }
            // No search starts during construction, so creating Photos after subscribing still
            // happens before any result arrives.
            Photos = new ObservableCollection<Photo>();
            CurrentPage = 0;
            LastKeyword = "";
            LastServiceType = ServiceTypes.LiveSearch;
        }
        #endregion
    }

   
}
