// Stand-in for Silverlight's BitmapImage: an absolute http URI is downloaded through WebClient on
// the UI loop, reporting DownloadProgress from 0 to 100; a failed download raises ImageFailed.
using System.Net;

namespace System.Windows.Media.Imaging
{
    public class DownloadProgressEventArgs : EventArgs
    {
        public int Progress { get; internal set; }
    }

    public abstract class BitmapSource : ImageSource { }

    public class BitmapImage : BitmapSource
    {
        public BitmapImage(Uri uriSource)
        {
            UriSource = uriSource;
            // Relative URIs and non-http schemes are never fetched and raise neither event, unlike
            // Silverlight, which resolves relative URIs against the application package.
            if (!uriSource.IsAbsoluteUri || !uriSource.Scheme.StartsWith("http")) return;

            WebClient client = new WebClient();
            client.DownloadProgressChanged += (s, e) => Progress(e.TotalBytesToReceive > 0 ? (int)(e.BytesReceived * 100 / e.TotalBytesToReceive) : 0);
            client.DownloadDataCompleted += Client_DownloadDataCompleted;
            client.DownloadDataAsync(uriSource);
        }

        internal Uri UriSource { get; private set; }
        public event EventHandler<DownloadProgressEventArgs> DownloadProgress;
        public event EventHandler<ExceptionRoutedEventArgs> ImageFailed;

        private int _progress = -1;

        private void Progress(int progress)
        {
            if (progress == _progress) return;
            _progress = progress;
            if (DownloadProgress != null) DownloadProgress(this, new DownloadProgressEventArgs { Progress = progress });
        }

        private void Client_DownloadDataCompleted(object sender, DownloadDataCompletedEventArgs e)
        {
            if (e.Cancelled) return;
            if (e.Error != null)
            {
                if (ImageFailed != null) ImageFailed(this, new ExceptionRoutedEventArgs { OriginalSource = this, ErrorException = e.Error });
                return;
            }
            Progress(100);
        }
    }
}
