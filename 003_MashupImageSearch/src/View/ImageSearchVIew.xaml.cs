/*
 * Picks the first service on load, scrolls svImages by mouse wheel and reports failed images
 * through the view model's Message.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Browser;
using System.Windows.Threading;
using ZenvoVo.Interface;
using System;

namespace MashupImageSearch.View
{
    public partial class ImageSearchVIew : UserControl
    {
        public ImageSearchVIew()
        {
            InitializeComponent();

            Loaded += new RoutedEventHandler(Page_Loaded);
            
        }

        void Page_Loaded(object sender, RoutedEventArgs e)
        {

            if (HtmlPage.IsEnabled)
            {
                // Stopped on its first tick, so the wheel helper is attached once, 500 ms after
                // load, and only with the HTML bridge enabled.
                DispatcherTimer timer = new DispatcherTimer();
                timer.Interval = TimeSpan.FromMilliseconds(500d);
                timer.Tick += new EventHandler(timer_Tick);
                timer.Start();
                
            }
            comboService.SelectedIndex = 0;
        }

        void timer_Tick(object sender, EventArgs e)
        {
            (sender as DispatcherTimer).Stop();
            MouseWheelHelper mwh = new MouseWheelHelper(svImages);
            mwh.WheelScroll += new EventHandler<MouseWheelEventArgs>(wheel_Moved);
        }

        void wheel_Moved(object sender, MouseWheelEventArgs e)
        {
            if (e.Delta == 0)
                return;

            // Positive Delta scrolls up: offset 100 with Delta 2 gives 40; Delta -5 gives 250,
            // which the next line clamps to ScrollableHeight, e.g. 200.
            double value = svImages.VerticalOffset - (e.Delta * 30);
            value = Math.Min(Math.Max(value, 0), svImages.ScrollableHeight);
            svImages.ScrollToVerticalOffset(value);
        }

        private void Image_ImageFailed(object sender, ExceptionRoutedEventArgs e)
        {
            // Ignored when the DataContext is not an ImageSearchViewModel.
            var model = DataContext as ImageSearchViewModel;
            if (model == null)
                return;

            model.Message = "이미지를 찾을 수 없습니다.";
        }
    }
}
