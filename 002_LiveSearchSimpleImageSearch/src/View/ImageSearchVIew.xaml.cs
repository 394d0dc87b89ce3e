/*
 * Hosts the image search view. After the first load it sets the service combo to its first entry.
 * When a browser page is present, it also waits 500 ms and then attaches a mouse-wheel helper to
 * the image scroll viewer. A failed image load writes a message into the bound
 * ImageSearchViewModel.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using ZenvoVo.Interface;

namespace LiveSearch_SimpleImageSearch.View
{
    public partial class ImageSearchVIew : UserControl
    {
        public ImageSearchVIew()
        {
            InitializeComponent();

            this.Loaded += new RoutedEventHandler(Page_Loaded);
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Without an HTML page (as in a designer), no timer runs and no wheel scrolling is
            // attached.
            if (System.Windows.Browser.HtmlPage.IsEnabled)
            {
                DispatcherTimer timer = new DispatcherTimer()
                {
                    Interval = TimeSpan.FromMilliseconds(500)
                };
                timer.Tick += new EventHandler(timer_Tick);
                timer.Start();
            }
            // Setting SelectedIndex raises SelectionChanged, which CommandRegister sends to
            // CommandService with the index as parameter.
            comboService.SelectedIndex = 0; //set Live Serch
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            (sender as DispatcherTimer).Stop();

            MouseWheelHelper wheel = new MouseWheelHelper(this.svImages);
            wheel.WheelScroll += new EventHandler<ZenvoVo.Interface.MouseWheelEventArgs>(wheel_Moved);
        }

        void wheel_Moved(object sender, ZenvoVo.Interface.MouseWheelEventArgs e)
        {
            if (e.Delta == 0) return;

            // Each wheel step moves 30 pixels, and a positive delta scrolls up: offset 100 with
            // delta 2 gives 40, and delta -1 gives 130, which is then capped at ScrollableHeight.
            double verticalOffset = this.svImages.VerticalOffset - e.Delta * 30;
            verticalOffset = Math.Min(Math.Max(verticalOffset, 0), this.svImages.ScrollableHeight);

            this.svImages.ScrollToVerticalOffset(verticalOffset);
        }

        private void Image_ImageFailed(object sender, ExceptionRoutedEventArgs e)
        {
            ImageSearchViewModel imgmodel = this.DataContext as ImageSearchViewModel;
            if (imgmodel == null) return;

            imgmodel.Message = "이미지를 찾을 수 없습니다.";
        }
    }
}
