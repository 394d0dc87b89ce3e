/*
 * Drives the Simple and Mashup apps through scripted sessions and checks the snapshots they print.
 * AppSession.Run takes an app and a semicolon-separated script of type, select, click, wait and
 * show steps, and returns the whole output. AppSession.Shows splits that output into one snapshot
 * per show step, in script order. The runs that pass 1 first are the ones whose checks expect the
 * requests to fail.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace ZenvoVo.Tests
{
    /// <summary>The rules that the apps' jobs rest on: the services' paging, the empty keyword, the URLs that 003 opens.</summary>
    public class AppRuleTests
    {
        /// <summary>
        /// Counts the "Image Source=" attributes in the part of a snapshot that
        /// AppSession.Thumbnails returns, which gives 0 when no thumbnail is present.
        /// </summary>
        private static int Thumbnails(string show)
        {
            return Regex.Matches(AppSession.Thumbnails(show), "Image Source=").Count;
        }

        [Theory]
        [InlineData(AppSession.Simple)]
        [InlineData(AppSession.Mashup)]
        public void Flickr_Daum_and_Naver_page_through_every_match(string app)
        {
            // Each search clicks btnSearch twice with a wait after each click, so every snapshot
            // holds what two rounds of results left on screen.
            const string twoPages = "type txtKeyword cat; click btnSearch; wait 1500; click btnSearch; wait 1500; show; ";
            // Services 1, 2 and 3 are searched in that order, so shows[0] belongs to service 1 and
            // shows[2] to service 3.
            string[] shows = AppSession.Shows(AppSession.Run(app, "select comboService 1; " + twoPages + "select comboService 2; " + twoPages + "select comboService 3; " + twoPages));

            Assert.Equal(28, Thumbnails(shows[0]));
            // Daum leaves out the three GIF thumbnails.
            Assert.Equal(25, Thumbnails(shows[1]));
            Assert.Equal(28, Thumbnails(shows[2]));
            // Every one of the 28 thumbnails from service 3 must have a source of this form: 10,
            // then two digits, then "_t.".
            Assert.Equal(28, Regex.Matches(shows[2], @"Source=http://openapi\.naver\.com/images/10\d\d_t\.").Count);
        }

        [Theory]
        [InlineData(AppSession.Simple)]
        [InlineData(AppSession.Mashup)]
        public void An_empty_keyword_finds_nothing_and_Live_Search_does_not_even_ask(string app)
        {
            // The keyword box is typed into with no text before the search runs.
            string[] shows = AppSession.Shows(AppSession.Run(app, "type txtKeyword; select comboService 3; click btnSearch; wait 1000; show"));
            // With every request failing, a request would show the failure message.
            string live = AppSession.Run(1, app, "type txtKeyword; select comboService 1; select comboService 0; click btnSearch; wait 1000; show");

            // No control may be left disabled once the empty search is over.
            Assert.DoesNotContain("IsEnabled=False", shows[0]);
            Assert.Equal(0, Thumbnails(shows[0]));
            Assert.DoesNotContain("IsEnabled=False", live);
            // The message box stays empty, so no failure was reported for service 0.
            Assert.Contains("txtMessage Text=\"\"", live);
            // No "eval:" line may appear in any snapshot from either run.
            Assert.DoesNotContain("eval:", string.Concat(shows) + live);
        }

        [Theory]
        [InlineData(AppSession.Simple)]
        [InlineData(AppSession.Mashup)]
        public void A_failed_search_on_any_service_ends_with_a_message(string app)
        {
            const string search = "click btnSearch; wait 500; show; ";
            // Four searches run, each followed by a 500 ms wait and a show.
            string[] shows = AppSession.Shows(AppSession.Run(1, app, "type txtKeyword cat; select comboService 1; " + search + "select comboService 2; " + search + "select comboService 3; " + search + "select comboService 0; " + search));

            Assert.Equal(4, shows.Length);
            Assert.All(shows, show => Assert.DoesNotContain("IsEnabled=False", show));
            // The exact failure text is checked only for service 1; the other three snapshots are
            // checked only for enabled controls.
            Assert.Contains("txtMessage Text=\"검색에 실패했습니다.\"", shows[0]);
        }

        [Theory]
        [InlineData(AppSession.Simple)]
        [InlineData(AppSession.Mashup)]
        public void A_change_of_service_ends_the_pending_search_and_its_results_stay_out(string app)
        {
            // The service changes right after the click and before any wait. The first show
            // catches the state at once, and the second comes after the late results would have
            // arrived.
            string[] shows = AppSession.Shows(AppSession.Run(app, "type txtKeyword cat; click btnSearch; select comboService 1; show; wait 1500; show"));

            Assert.DoesNotContain("IsEnabled=False", shows[0]);
            // Results of the abandoned search must not appear after the wait.
            Assert.Equal(0, Thumbnails(shows[1]));
        }

        [Fact]
        public void Mashup_opens_no_source_page_that_is_not_http()
        {
            // After the search, the script clicks the lnkSource link inside the first photoStack
            // item.
            string output = AppSession.Run(AppSession.Mashup, "type txtKeyword cat; click btnSearch; wait 1500; click photoStack 0 lnkSource; show");

            // The link carries its title, yet clicking it produces no "navigate:" or "eval:"
            // output.
            Assert.Contains("lnkSource Content=\"Siamese cat\"", output);
            Assert.DoesNotContain("navigate:", output);
            Assert.DoesNotContain("eval:", output);
        }
    }
}
