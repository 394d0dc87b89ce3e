/*
 * Holds the search screen's state and reacts to the commands in SearchCommands. Search picks the
 * page, sets IsSearching and asks the current IPhotoService; the service's completion event then
 * fills Photos and clears IsSearching. ChangeService swaps the provider, moving the completion
 * subscription and resetting paging. Choosing a large image builds a BitmapImage whose download
 * progress feeds DownloadProgress, Message and ProgressVisible. Every setter raises
 * PropertyChanged for binding.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;
using System.ComponentModel;
using System.Collections.ObjectModel;
using LiveSearch_SimpleImageSearch.Model;
using ZenvoVo.CommandPattern;
using System.Windows.Threading;
using System.Windows.Browser;

namespace LiveSearch_SimpleImageSearch.View
{
    public class ImageSearchViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Each request asks for this many photos.
        /// </summary>
        public readonly int PER_PAGE = 18;
        //검색 Service
        private enum ServiceTypes { LiveSearch, Flickr, Daum, Naver }
        /// <summary>
        /// Always subscribed with _photoService_SearchImageCompleted; ChangeService moves that
        /// subscription when it replaces the provider.
        /// </summary>
        private IPhotoService _photoService { get; set; }

        public bool CanSearch { get { return !IsSearching; } }

        //큰 이미지의 URL
        private string _selectedPhotoUrl;
        public string SelectedPhotoUrl
        {
            get { return _selectedPhotoUrl; }
            // A null or malformed URL makes the Uri constructor throw, so SelectedPhoto becomes
            // null instead of the exception escaping.
            set
            {
                _selectedPhotoUrl = value;
                try
                {
                    SelectedPhoto = new BitmapImage(new Uri(_selectedPhotoUrl));
                }
                catch
                {
                    SelectedPhoto = null;
                }
                RaisePropertyChanged("SelectedPhotoUrl", "SelectedPhoto");
            }
        }

        //큰 이미지
        private BitmapImage _selectedPhoto;
        public BitmapImage SelectedPhoto
        {
            get { return _selectedPhoto; }
            // The progress handler is moved from the old bitmap to the new one, so only the photo
            // now shown updates the progress bar.
            set
            {
                if (_selectedPhoto != null)
                {
                    _selectedPhoto.DownloadProgress -= _selectedPhoto_DownloadProgress;
                }
                _selectedPhoto = value;
                if (_selectedPhoto != null)
                {
                    _selectedPhoto.DownloadProgress += _selectedPhoto_DownloadProgress;
                }
                RaisePropertyChanged("SelectedPhoto");
            }
        }

        //이미지 다운로드 프로그래스 바 값
        private double _downloadProgress;
        public double DownloadProgress
        {
            get { return _downloadProgress; }
            set
            {
                _downloadProgress = value;
                RaisePropertyChanged("DownloadProgress");
            }
        }

        //프로그래스바 보이기
        private Visibility _progressVisible = Visibility.Collapsed;
        public Visibility ProgressVisible
        {
            get { return _progressVisible; }
            set
            {
                _progressVisible = value;
                RaisePropertyChanged("ProgressVisible");
            }
        }

        //메시지 출력
        private string _message;
        public string Message
        {
            get { return _message; }
            set
            {
                _message = value;
                RaisePropertyChanged("Message");
            }
        }

        //이미지 검색 중인지 여부 결정
        private bool _isSearching = false;
        public bool IsSearching
        {
            get { return _isSearching; }
            set
            {
                _isSearching = value;
                // CanSearch is derived from this value, so both names are raised.
                RaisePropertyChanged("IsSearching", "CanSearch");
            }
        }

        public int CurrentPage { get; set; }
        /// <summary>
        /// Set only after a successful completion; a failed search leaves it unchanged, so
        /// repeating the same keyword starts again at page 1.
        /// </summary>
        public string LastKeyword { get; set; }


        //이미지들
        public ObservableCollection<Photo> Photos { get; set; }

        //텍스트 박스 검색어
        private string _searchText;
        public string SearchText
        {
            get { return _searchText; }
            set
            {
                _searchText = value;
                RaisePropertyChanged("SearchText");
            }
        }

        /// <summary>
        /// The commands are static, so their Executed events keep this instance subscribed for the
        /// life of the app.
        /// </summary>
        public ImageSearchViewModel()
        {
            InitProperties();

            LiveSearch_SimpleImageSearch.Commands.SearchCommands.Search.Executed += new EventHandler<ExecutedEventArgs>(Search_Executed);
            LiveSearch_SimpleImageSearch.Commands.SearchCommands.Navigate.Executed += new EventHandler<ExecutedEventArgs>(Navigate_Executed);
            LiveSearch_SimpleImageSearch.Commands.SearchCommands.ShowLargeImage.Executed += new EventHandler<ExecutedEventArgs>(ShowLargeImage_Executed);
            LiveSearch_SimpleImageSearch.Commands.SearchCommands.ChangeService.Executed += new EventHandler<ExecutedEventArgs>(ChangeService_Executed);
            LiveSearch_SimpleImageSearch.Commands.SearchCommands.NavigateOriginalImage.Executed += new EventHandler<ExecutedEventArgs>(NavigateOriginalImage_Executed);
        }

        void _selectedPhoto_DownloadProgress(object sender, DownloadProgressEventArgs e)
        {
            // At 100 or more, the bar is reset and hidden; otherwise 42 shows "42%" and the bar.
            if (e.Progress >= 100)
            {
                this.DownloadProgress = 0;
                this.Message = "";
                this.ProgressVisible = Visibility.Collapsed;
            }
            else
            {
                this.DownloadProgress = e.Progress;
                this.Message = string.Format("{0}%", e.Progress);
                this.ProgressVisible = Visibility.Visible;
            }
        }

        void NavigateOriginalImage_Executed(object sender, ExecutedEventArgs e)
        {
            string path = (string)e.Parameter;
            if (string.IsNullOrEmpty(path)) return;

            HtmlPage.Window.Navigate(new Uri(path), "_blank");
        }

        void ChangeService_Executed(object sender, ExecutedEventArgs e)
        {
            // The old provider is unsubscribed so a request still pending there delivers nothing,
            // and the search it held is ended.
            if (_photoService != null)
            {
                _photoService.SearchImageCompleted -= _photoService_SearchImageCompleted;
            }
            IsSearching = false;

            // The parameter is unboxed as the enum, so a selector index maps by position: 0
            // LiveSearch, 1 Flickr, 2 Daum, 3 Naver; any other value falls to the default.
            switch ((ServiceTypes)e.Parameter)
            {
                case ServiceTypes.LiveSearch:
                    _photoService = new LivePhotoService();
                    break;
                case ServiceTypes.Flickr:
                    _photoService = new FlickrPhotoService();
                    break;
                case ServiceTypes.Daum:
                    _photoService = new DaumPhotoService();
                    break;
                case ServiceTypes.Naver:
                    _photoService = new NaverPhotoService();
                    break;
                default:
                    _photoService = new LivePhotoService();
                    break;
            }

            if (_photoService != null)
            {
                _photoService.SearchImageCompleted += _photoService_SearchImageCompleted;
            }

            // Photos is not cleared here; the next completion clears it because its keyword
            // differs from the emptied LastKeyword.
            InitSearch();
        }

        void ShowLargeImage_Executed(object sender, ExecutedEventArgs e)
        {
            this.Message = "";
            this.SelectedPhotoUrl = (string)e.Parameter;
        }

        void Navigate_Executed(object sender, ExecutedEventArgs e)
        {
            string path = (string)e.Parameter;
            if (string.IsNullOrEmpty(path)) return;

            // The path must be an absolute URI; the page opens in a new browser window.
            HtmlPage.Window.Navigate(new Uri(path, UriKind.Absolute), "_blank");
        }

        void Search_Executed(object sender, ExecutedEventArgs e)
        {
            Search((string)e.Parameter);
        }

        void _photoService_SearchImageCompleted(string keyword, List<Photo> photos)
        {
            // A new keyword replaces the list, while the same keyword (a further page) adds to it.
            if (LastKeyword != keyword)
            {
                Photos.Clear();
            }

            // The list is cleared before this check, so a failed search (null) for a new keyword
            // still empties it; searching ends with a message.
            if (photos == null) { IsSearching = false; Message = "검색에 실패했습니다."; return; }

            foreach (Photo photo in photos)
            {
                // Inserting each photo at index 0 reverses a batch and puts newer pages above
                // older ones: a batch A, B, C shows as C, B, A at the top.
                Photos.Insert(0, photo);
            }

            LastKeyword = keyword;
            IsSearching = false;
        }

        private void InitSearch()
        {
            // The next search then starts at page 1.
            CurrentPage = 0;
            LastKeyword = "";
        }

        private void InitProperties()
        {
            // IsBlend is true when no HTML page is present; then the mock service is used and no
            // network call is made.
            if (App.IsBlend)
            {
                _photoService = new MockPhotoService();
                _photoService.SearchImageCompleted += _photoService_SearchImageCompleted;

                DispatcherTimer _timerMock = new DispatcherTimer();
                _timerMock.Tick += new EventHandler(_timerMock_Tick);
                // The mock completes synchronously, so the timer delays its call until after the
                // constructor has created Photos.
                _timerMock.Start();
            }
            else
            {
                // In a browser the start-up provider is NaverPhotoService until a ChangeService
                // command replaces it.
                _photoService = new NaverPhotoService();
                _photoService.SearchImageCompleted += _photoService_SearchImageCompleted;
            }

            Photos = new ObservableCollection<Photo>();
            CurrentPage = 0;
            LastKeyword = "";
        }

        void _timerMock_Tick(object sender, EventArgs e)
        {
            (sender as DispatcherTimer).Stop();

            _photoService.SearchImageAsync("테스트", 1, 30);
            SelectedPhotoUrl = "http://imgnews.naver.com/image/011/2009/01/16/psi1204200901161148270.jpg";
        }

        public void Search(string keyword)
        {
            // Repeating the last keyword asks for the next page: searching "cat" twice requests
            // pages 1 and 2, and then "dog" goes back to page 1.
            if (LastKeyword == keyword)
            {
                //같은 검색어인 경우 페이지 증가 시켜 다음 페이지 불러옴
                CurrentPage++;
            }
            else
            {
                CurrentPage = 1;
            }

            // Cleared by the completion handler, also on failure, or by a change of service.
            IsSearching = true;
            _photoService.SearchImageAsync(keyword, CurrentPage, PER_PAGE);
        }

        #region INotifyPropertyChanged 멤버

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// One call can announce several properties, as SelectedPhotoUrl and IsSearching do.
        /// </summary>
        private void RaisePropertyChanged(params string[] parameters)
        {
            if (this.PropertyChanged != null)
            {
                foreach (string propertyName in parameters)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
        }

        #endregion
    }
}
