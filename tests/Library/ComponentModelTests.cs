/*
 * Covers the component-model helpers. Configuration loads a SilverlightConfig XML file and the
 * init parameters, then fills ConfigurationSection subclasses added to Sections. ResourceHelper
 * reads x:Key values from XAML. DelayInvoker, StoryboardTimer and GameLoop run code on timing.
 * MotionFactory builds translate storyboards. Tests that wait on timers or downloads pump with
 * Page.RunUntil.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Xml.Linq;
using Xunit;
using ZenvoVo.ComponentModel;
using ZenvoVo.ComponentModel.Utility;
using ZenvoVo.Utility;

namespace ZenvoVo.Tests.Library
{
    /// <summary>
    /// A test section whose Name matches the XML element, so Color is filled from its &lt;Color&gt;
    /// child.
    /// </summary>
    public class ThemeSection : ConfigurationSection
    {
        public override string Name { get { return "ThemeSection"; } }
        public string Color { get; set; }
        public int Size { get; set; }
        /// <summary>
        /// Only the "size" key is handled, and it is parsed as an int; a non-numeric value would
        /// make int.Parse throw.
        /// </summary>
        protected override void SetParameter(string key, string value)
        {
            if (key == "size") Size = int.Parse(value);
        }
    }

    public class ComponentModelTests
    {
        [Fact]
        public void A_section_is_filled_from_SilverlightConfig_xml_and_the_init_parameters()
        {
            // A unique temp file, so separate runs never share one.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            File.WriteAllText(file, "<configuration><ThemeSection><Color>Orange</Color></ThemeSection></configuration>");
            Page.Ensure();

            // ConfigUrl points the load at the temp file, and the load is complete once IsLoaded
            // turns true.
            Configuration.Current.InitParameters = new Dictionary<string, string> { { "ConfigUrl", new Uri(file).AbsoluteUri }, { "size", "12" } };
            Assert.True(Page.RunUntil(() => Configuration.Current.IsLoaded));
            ThemeSection section = new ThemeSection();
            // The section is added after loading, yet it gets Color from the XML and Size from the
            // "size" init parameter.
            Configuration.Current.Sections.Add(section.Name, section);

            Assert.Equal("Orange", section.Color);
            Assert.Equal(12, section.Size);
        }

        [Fact]
        public void Each_load_without_ConfigUrl_asks_for_the_default_file_beside_the_package()
        {
            Page.Ensure();
            // Loads twice, to show that a second load again asks for the default file.
            for (int load = 0; load < 2; load++)
            {
                // IsLoaded is reset so a new load happens. It is reset again at the end so later
                // tests start unloaded.
                Configuration.Current.IsLoaded = false;
                Configuration.Current.InitParameters = new Dictionary<string, string>();

                // With no ConfigUrl, the file is SilverlightConfig.xml in ClientBin, beside the
                // package.
                Assert.Equal("http://localhost/ClientBin/SilverlightConfig.xml", Configuration.Current.SilverlightConfigFile);
                Assert.True(Page.RunUntil(() => Configuration.Current.IsLoaded));
            }
            Configuration.Current.IsLoaded = false;
        }

        [Fact]
        public void The_keys_of_a_XAML_resource_dictionary_and_a_repeated_key_refused()
        {
            const string ns = "xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\"";
            XElement app = XElement.Parse("<Application " + ns + "><Application.Resources><SolidColorBrush x:Key=\"Accent\"/><Style x:Name=\"Plain\"/><Storyboard x:Key=\"Fade\"/></Application.Resources></Application>");
            XElement repeated = XElement.Parse("<ResourceDictionary " + ns + "><Style x:Key=\"A\"/><Style x:Key=\"A\"/></ResourceDictionary>");

            // Only x:Key entries count, in document order; the Style with x:Name is skipped.
            Assert.Equal(new[] { "Accent", "Fade" }, ResourceHelper.GetResourceKey(app));
            Assert.Empty(ResourceHelper.GetResourceKey(XElement.Parse("<Grid " + ns + "/>")));
            // A repeated key throws a plain Exception.
            Assert.Throws<Exception>(() => ResourceHelper.GetResourceKey(repeated));
        }

        [Fact]
        public void Only_the_last_action_runs_after_the_quiet_delay()
        {
            List<string> ran = new List<string>();
            DelayInvoker invoker = new DelayInvoker(TimeSpan.FromMilliseconds(50));

            invoker.Invoke(() => ran.Add("first"));
            invoker.Invoke(() => ran.Add("second"));
            // Pumps for 200 ms with a condition that is never true.
            Page.RunUntil(() => false, 200);

            // The second call within the delay replaced the first, so only "second" ran.
            Assert.Equal(new[] { "second" }, ran);
        }

        [Fact]
        public void The_storyboard_timer_ticks_until_paused_and_needs_an_element()
        {
            // The timer is given an element; without one, Start throws.
            StoryboardTimer timer = new StoryboardTimer(new Grid()) { Interval = TimeSpan.FromMilliseconds(20) };
            int ticks = 0;
            timer.Tick += (s, e) => ticks++;

            timer.Start();
            Assert.True(Page.RunUntil(() => ticks >= 3));
            // After Pause, no ticks arrive during 100 ms of pumping.
            timer.Pause();
            int paused = ticks;
            Page.RunUntil(() => false, 100);

            Assert.Equal(paused, ticks);
            // Changing Interval while paused makes the ticks resume.
            timer.Interval = TimeSpan.FromMilliseconds(10);
            Assert.True(Page.RunUntil(() => ticks > paused));
            Assert.Throws<InvalidOperationException>(() => new StoryboardTimer().Start());
        }

        [Fact]
        public void The_game_loop_updates_each_frame_with_the_elapsed_time_until_detached()
        {
            List<TimeSpan> frames = new List<TimeSpan>();
            // Kept in a variable so Detach gets the same delegate instance that Attach got.
            UpdateDelegate update = elapsed => frames.Add(elapsed);

            GameLoop.Current.Attach(update);
            Assert.True(Page.RunUntil(() => frames.Count >= 3));
            GameLoop.Current.Detach(update);
            int count = frames.Count;
            Page.RunUntil(() => false, 100);

            Assert.Equal(count, frames.Count);
            // The first frame's elapsed time is not checked; every later one must be positive.
            Assert.All(frames.Skip(1), elapsed => Assert.True(elapsed > TimeSpan.Zero));
        }

        [Fact]
        public void A_translate_storyboard_is_made_from_key_frames()
        {
            SplineDoubleKeyFrame x = new SplineDoubleKeyFrame { KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(1)), Value = 100 };
            SplineDoubleKeyFrame y = new SplineDoubleKeyFrame { KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(1)), Value = 40.5 };
            CultureInfo culture = CultureInfo.CurrentCulture;
            // de-DE uses a comma decimal separator, and the storyboard must come out the same
            // anyway. The old culture is restored right after.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");

            // Worked numbers: X starts at 0, reaches 100 at 1 s, overshoots to 100 × 1.5 = 150 at
            // 2 s, and returns to 100 at 3 s. The NaN start Y gets no starting frame: 40.5 at 1 s,
            // 60.75 at 2 s, 40.5 at 3 s.
            Storyboard story = Animation.MotionFactory.CreateTranslate("slide", "card", TimeSpan.FromSeconds(2), new Point(0, double.NaN), x, y, 0.5);
            CultureInfo.CurrentCulture = culture;
            DoubleAnimationUsingKeyFrames[] tracks = story.Children.Cast<DoubleAnimationUsingKeyFrames>().ToArray();

            Assert.Equal(new[] { "card", "card" }, tracks.Select(t => (string)t.GetValue(Storyboard.TargetNameProperty)));
            Assert.EndsWith("(TranslateTransform.Y)", (string)tracks[1].GetValue(Storyboard.TargetPropertyProperty));
            Assert.Equal(new[] { 0.0, 100, 150, 100 }, tracks[0].KeyFrames.Select(k => k.Value));
            Assert.Equal(new[] { 0.0, 1, 2, 3 }, tracks[0].KeyFrames.Select(k => k.KeyTime.TimeSpan.TotalSeconds));
            Assert.Equal(new[] { 40.5, 60.75, 40.5 }, tracks[1].KeyFrames.Select(k => k.Value));
            Assert.Equal(new[] { 1.0, 2, 3 }, tracks[1].KeyFrames.Select(k => k.KeyTime.TimeSpan.TotalSeconds));
            // The TimeSpan argument becomes the BeginTime of the tracks.
            Assert.Equal(TimeSpan.FromSeconds(2), tracks[0].BeginTime);
        }
    }
}
