using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace ZenvoVo.Tests
{
    /// <summary>The apps' jobs, each app started in the plug-in host stand-in as a user would.</summary>
    public class AppJobTests
    {
        /// <summary>
        /// The trailing "; " lets this prefix be joined to further commands. The 1500 ms wait gives
        /// the search replies time to arrive before anything is shown.
        /// </summary>
        private const string Search = "type txtKeyword cat; click btnSearch; wait 1500; ";
        /// <summary>
        /// The message expected in txtMessage when a thumbnail cannot load. It is matched verbatim.
        /// </summary>
        private const string NotFound = "이미지를 찾을 수 없습니다.";

        private static int Count(string output, string pattern)
        {
            // Counts non-overlapping matches. A literal dot in a pattern must therefore be
            // escaped, as the Source patterns below do.
            return Regex.Matches(output, pattern).Count;
        }

        [Theory]
        [InlineData(AppSession.Simple)]
        [InlineData(AppSession.Mashup)]
        public void The_host_starts_the_app_and_its_view_selects_the_first_service(string app)
        {
            string output = AppSession.Run(app, "show");

            foreach (string control in new[] { "ComboBox comboService SelectedIndex=0", "TextBox txtKeyword", "Button btnSearch", "TextBlock txtMessage", "ScrollViewer svImages", "ItemsControl photoStack", "Image imgLarge", "ProgressBar progress", "Button btnOriginal" })
                Assert.Contains(control, output);
            // An "eval:" line is how an error reported to the page appears in the output (see the
            // unhandled-error test), so a clean start must print none.
            Assert.DoesNotContain("eval:", output);
        }

        [Theory]
        [InlineData(AppSession.Simple)]
        [InlineData(AppSession.Mashup)]
        public void A_search_fills_the_photos_from_the_chosen_service_and_disables_search_until_they_arrive(string app)
        {
            string output = AppSession.Run(app, "type txtKeyword cat; click btnSearch; show; wait 1500; show");
            string[] shows = AppSession.Shows(output);

            // The first show runs before any wait, while the reply is still pending, so the button
            // must still be disabled. The second show, after 1500 ms, must have it enabled again.
            Assert.Contains("btnSearch Content=\"검색\" IsEnabled=False", shows[0]);
            Assert.DoesNotContain("IsEnabled=False", shows[1]);
            // Live Search's first page of 18 less its two GIF thumbnails.
            Assert.Equal(16, Count(shows[1], @"Image Source=http://api\.search\.live\.net/images/\d+_t\.jpg"));
            Assert.Contains("lnkSource Content=\"Siamese cat\"", shows[1]);
        }

        [Theory]
        [InlineData(AppSession.Simple)]
        [InlineData(AppSession.Mashup)]
        public void The_same_keyword_adds_the_next_page_and_a_new_keyword_replaces_the_photos(string app)
        {
            string output = AppSession.Run(app, Search + "click btnSearch; wait 1500; show; type txtKeyword dog; click btnSearch; wait 1500; show");
            string[] shows = AppSession.Shows(output);

            // Clicking search again with the same keyword appends a page instead of replacing the
            // photos, so 25 is the total over both pages. The new keyword then leaves only its own
            // 7.
            Assert.Equal(25, Count(AppSession.Thumbnails(shows[0]), "Image Source"));
            Assert.Equal(7, Count(AppSession.Thumbnails(shows[1]), "Image Source"));
            Assert.DoesNotContain("Siamese cat", shows[1]);
        }

        [Theory]
        [InlineData(AppSession.Simple)]
        [InlineData(AppSession.Mashup)]
        public void The_combo_raises_ChangeService_through_the_register_and_its_index_picks_the_service(string app)
        {
            // Each select is followed by a fresh search, so every show reflects the newly chosen
            // service. Indexes 1, 2 and 3 are each checked once.
            string output = AppSession.Run(app, Search + "select comboService 1; " + Search + "show; select comboService 2; " + Search + "show; select comboService 3; " + Search + "show");
            string[] shows = AppSession.Shows(output).Select(AppSession.Thumbnails).ToArray();

            // Each pair of counts checks two things: the expected number came from that service's
            // host, and no thumbnails from elsewhere remain.
            Assert.Equal(18, Count(shows[0], @"Source=http://farm1\.static\.flickr\.com/10\d/\d+_s\d+_t\.jpg"));
            Assert.Equal(18, Count(shows[0], "Image Source"));
            Assert.Equal(16, Count(shows[1], @"Source=http://apis\.daum\.net/images/"));
            Assert.Equal(16, Count(shows[1], "Image Source"));
            Assert.Equal(18, Count(shows[2], @"Source=http://openapi\.naver\.com/images/"));
            Assert.Equal(18, Count(shows[2], "Image Source"));
        }

        [Theory]
        [InlineData(AppSession.Simple)]
        [InlineData(AppSession.Mashup)]
        public void A_thumbnail_shows_the_large_image_with_its_download_progress(string app)
        {
            // The 400 ms wait is meant to catch the large image mid-download. The extra 2000 ms
            // lets the download finish.
            string output = AppSession.Run(app, Search + "click photoStack 0 btnThumb; wait 400; show; wait 2000; show");
            string[] shows = AppSession.Shows(output);

            Match progress = Regex.Match(shows[0], "txtMessage Text=\"(\\d+)%\"");
            Assert.True(progress.Success, shows[0]);
            // A percentage of 0 or 100 would mean the show came before the download started or
            // after it ended, not during it.
            Assert.InRange(int.Parse(progress.Groups[1].Value), 1, 99);
            // The trailing newline pins the whole value, so a captured 4 cannot match a printed
            // 45. It also proves that no Visibility suffix follows, meaning the bar is visible.
            Assert.Contains("ProgressBar progress Value=" + progress.Groups[1].Value + "\n", shows[0]);
            Assert.Contains("Image imgLarge Source=http://api.search.live.net/images/1017.jpg", shows[1]);
            Assert.Contains("ProgressBar progress Value=0 Visibility=Collapsed", shows[1]);
            Assert.Contains("txtMessage Text=\"\"", shows[1]);
        }

        [Theory]
        [InlineData(AppSession.Simple)]
        [InlineData(AppSession.Mashup)]
        public void A_source_link_and_the_original_image_open_in_a_new_window(string app)
        {
            // Item 1 is used for both the link and the thumbnail, so btnOriginal must open that
            // same photo's full image.
            string output = AppSession.Run(app, Search + "click photoStack 1 lnkSource; click photoStack 1 btnThumb; click btnOriginal");

            Assert.Contains("navigate: http://api.search.live.net/pages/1016 _blank", output);
            Assert.Contains("navigate: http://api.search.live.net/images/1016.jpg _blank", output);
        }

        /// <summary>
        /// Each app is paired with one mode, so both modes are covered across the two runs.
        /// </summary>
        [Theory]
        [InlineData(AppSession.Simple, "--no-html-access")]
        [InlineData(AppSession.Mashup, "--designer")]
        public void A_thumbnail_that_cannot_load_sets_the_message(string app, string designMode)
        {
            // No search is typed. After 1500 ms in either mode, the view must still carry the
            // not-found message.
            string output = AppSession.Run(app, "wait 1500; show", designMode);

            Assert.Contains("txtMessage Text=\"" + NotFound + "\"", output);
        }

        [Theory]
        [InlineData(AppSession.Simple)]
        [InlineData(AppSession.Mashup)]
        public void The_wheel_over_the_thumbnails_scrolls_30_a_notch_within_bounds(string app)
        {
            // At 30 a notch, -2 notches scroll down by 60. Then -100 notches would reach 3060,
            // which is clamped to ScrollableHeight 1200. Then +100 notches would go far below zero
            // and are clamped to 0.
            string output = AppSession.Run(app, Search + "wheel svImages -2; show; wheel svImages -100; show; wheel svImages 100; show");
            string[] shows = AppSession.Shows(output);

            Assert.Contains("svImages VerticalOffset=60 ScrollableHeight=1200", shows[0]);
            Assert.Contains("svImages VerticalOffset=1200 ScrollableHeight=1200", shows[1]);
            Assert.Contains("svImages VerticalOffset=0 ScrollableHeight=1200", shows[2]);
        }

        [Theory]
        [InlineData(AppSession.Simple)]
        [InlineData(AppSession.Mashup)]
        public void An_unhandled_error_is_reported_to_the_page(string app)
        {
            // Index -1 leaves no service chosen. The resulting null reference must reach the page
            // as a thrown script error naming ChangeService_Executed, while the combo keeps -1.
            string output = AppSession.Run(app, "select comboService -1; show");

            Assert.Contains("eval: throw new Error(\"Unhandled Error in Silverlight 2 Application Object reference not set to an instance of an object.", output);
            Assert.Contains("ChangeService_Executed", output);
            Assert.Contains("comboService SelectedIndex=-1", output);
        }

        [Theory]
        [InlineData(AppSession.Simple, "--no-html-access")]
        [InlineData(AppSession.Mashup, "--designer")]
        public void Design_mode_shows_sample_data_from_a_one_shot_timer(string app, string designMode)
        {
            // The 1000 ms wait must be long enough for the one-shot timer to fire and fill the
            // sample thumbnails and the large image.
            string output = AppSession.Run(app, "wait 1000; show", designMode);

            Assert.Equal(18, Count(AppSession.Thumbnails(output), @"Source=http://imgnews\.naver\.com/image/thumb120/"));
            Assert.Contains("imgLarge Source=http://imgnews.naver.com/image/011/2009/01/16/psi1204200901161148270.jpg", output);
        }
    }
}
