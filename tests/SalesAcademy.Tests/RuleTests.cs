/*
 * Tests, one at a time, a set of small model and view rules: when a menu entry counts as having
 * content, the boolean inverter, which timeline drawing strategy a course configuration yields,
 * how a course theme merges with another and falls back to application resources, and how session
 * tries get their asset codes. Each test builds its inputs inline and asserts only on the results.
 * The theme test reads Application.Current resources, which the class comment ties to the "app"
 * collection.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using SalesAcademy.Models;
using SalesAcademy.Models.SalesAcademy;
using SalesAcademy.Models.SalesAcademy.ThemeConfiguration;
using SalesAcademy.Views.Timeline;
using Xamarin.Forms;
using Xunit;

namespace SalesAcademy.Tests
{
    /// <summary>The rules the jobs rest on. In the app's collection: the theme falls back to the App's resources.</summary>
    [Collection("app")]
    public class RuleTests
    {
        [Fact]
        public void Menu_entry_has_content_only_with_page_text()
        {
            var entry = new MenuEntry("Guida", "webview", "/pages/help");
            // With no Data assigned, the entry has no content.
            Assert.False(entry.HasContent());
            // Content that is only whitespace still counts as empty.
            entry.Data = new PageData { Content = " " };
            Assert.False(entry.HasContent());
            entry.Data = new PageData { Content = "<p>Come si gioca</p>" };
            Assert.True(entry.HasContent());
        }

        [Fact]
        public void Inverted_boolean_converter_inverts()
        {
            var converter = new InvertedBooleanConverter();
            Assert.Equal(false, converter.Convert(true, typeof(bool), null, null));
            Assert.Equal(true, converter.Convert(false, typeof(bool), null, null));
        }

        [Fact]
        public void Timeline_strategy_is_the_card_one_only_for_a_card_course()
        {
            // The null first argument and the 640 by 360 size are not checked; only the type of
            // strategy returned is.
            var factory = new TimelineItemDrawingStrategyFactory(null, 640, 360);
            var card = JsonConvert.DeserializeObject<SalesCourseConfiguration>("{\"TimelineConfiguration\":{\"TimelineType\":\"CARD\"}}");
            // TimelineType is left out of the JSON, so the factory takes the assets strategy
            // instead of the card one.
            var unset = JsonConvert.DeserializeObject<SalesCourseConfiguration>("{\"TimelineConfiguration\":{}}");
            Assert.IsType<ConfigurableCardTimelineItemDrawingStrategy>(factory.Create(card.TimelineConfiguration));
            Assert.IsType<AssetsTimelineItemDrawingStrategy>(factory.Create(unset.TimelineConfiguration));
        }

        [Fact]
        public void Course_theme_keeps_its_colours_takes_the_default_ones_and_falls_back_to_the_app_resources()
        {
            // The receiver's own PrimaryColor beats the argument's "#000000", while the
            // TimelineTitleColor it lacks is taken from the argument.
            var theme = new SalesCourseThemeConfiguration { PrimaryColor = "#112233" }
                .Merge(new SalesCourseThemeConfiguration { PrimaryColor = "#000000", TimelineTitleColor = "#445566" });
            Assert.Equal(Color.FromHex("#112233"), theme.GetPrimaryColor());
            Assert.Equal(Color.FromHex("#445566"), theme.GetTimelineTitleColor());
            // Neither theme sets a navigation bar colour, so the value comes from the
            // "PrimaryDark" application resource.
            Assert.Equal((Color)Application.Current.Resources["PrimaryDark"], theme.GetNavigationBarBackgroundColor());
        }

        [Fact]
        public void Session_tries_are_numbered_per_session_and_a_public_code_wins()
        {
            // Builds one session with one try per code given, where null means the try has no
            // public code.
            SalesSession Session(params string[] publicCodes)
            {
                var tries = new List<SalesSessionTry>();
                foreach (var code in publicCodes)
                    tries.Add(new SalesSessionTry { PublicCode = code });
                return new SalesSession { SessionTries = tries };
            }
            var course = new SalesCourse { Sessions = new List<SalesSession> { Session(null, null, "finale"), Session(null, null) } };
            course.UpdateSessionsSequentialAssetsCodes();
            // Tries are numbered from 1 within each session, so the second try of the first
            // session gets "gara2".
            Assert.Equal("gara2", course.Sessions[0].SessionTries[1].TimelineAssetCode());
            // A public code replaces the number for that try.
            Assert.Equal("finale", course.Sessions[0].SessionTries[2].TimelineAssetCode());
            // Numbering starts again at 1 in the next session.
            Assert.Equal("gara1", course.Sessions[1].SessionTries[0].TimelineAssetCode());
        }
    }
}
