/*
 * Builds a timeline card for one session attempt. The card is a 100-high grid with a background
 * picture, chosen by orientation and state suffix, and a vertical stack laid over it that holds a
 * bold title and an optional upper-case subtitle. When the available width leaves less than 40
 * units of side space around the default 360, the card narrows to Width minus 40 and the title
 * switches to the small font. The title colour follows the session state through theme colours.
 */
using SalesAcademy.Models.SalesAcademy;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SalesAcademy.Views.Timeline
{
    public class ConfigurableCardTimelineItemDrawingStrategy : TimelineItemDrawingStrategy
    {
        /// <summary>
        /// Preferred card width. It is used unless Width minus the lateral spacing falls below it.
        /// </summary>
        private const double CONTAINER_DEFAULT_WIDTH_REQUEST = 360;
        private const double CONTAINER_MINIMUM_LATERAL_SPACING = 40;
        private static Models.SalesAcademy.ThemeConfiguration.SalesCourseThemeConfiguration ThemeConfiguration => Settings.SalesCourse.ThemeConfiguration;

        public ConfigurableCardTimelineItemDrawingStrategy(SalesCourseTimelineConfiguration salesCourseTimelineConfiguration, ISalesAcademyService salesAcademyService, double height, double width) : base(salesCourseTimelineConfiguration, salesAcademyService, height, width)
        {
        }

        public override async Task<View> Draw(SalesSessionTry salesSessionTry)
        {
            // Width equal to Height counts as portrait, giving the "port" prefix.
            var orientation = (Width > Height) ? "land" : "port";
            var suffix = SuffixBySessionTryState(salesSessionTry.State);

            var executingOnLowWidthSpacing = IsExecutingWithLowWidthSpacing();
            // Example: Width 380 gives 380 - 40 = 340, which is below 360, so the card is 340
            // wide. Width 400 gives exactly 360, which is not below 360, so the default 360 is
            // kept.
            var containerWidthRequest = executingOnLowWidthSpacing ? Width - CONTAINER_MINIMUM_LATERAL_SPACING : CONTAINER_DEFAULT_WIDTH_REQUEST;
            var sessionTitleFontSize = executingOnLowWidthSpacing ? (double)Application.Current.Resources["FontSizeSmall"] : (double)Application.Current.Resources["FontSizeMedium"];

            var container = new Grid
            {
                BackgroundColor = Color.Transparent,
                HeightRequest = 100,
                WidthRequest = containerWidthRequest,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            // Example file name: landscape and ACTIVE give "land_background_active.png". A null
            // result leaves the image with no source, and the card is still built.
            var backgroundImageData = await SalesAcademyService.LoadImage(orientation + "_background_" + suffix + ".png");

            var backgroundImage = new Image
            {
                Source = backgroundImageData == null ? null : ImageSource.FromStream(() => new System.IO.MemoryStream(backgroundImageData)),
                BindingContext = salesSessionTry,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Aspect = Aspect.AspectFit
            };

            container.Children.Add(backgroundImage);

            var textStackLayout = new StackLayout
            {
                BackgroundColor = Color.Transparent,
                Padding = 0,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical,
                Spacing = 2,
                Margin = new Thickness(20, 20, 43, 0)
            };

            var sessionTitleLabel = new Label
            {
                Text = salesSessionTry.Title.Trim(),
                HorizontalTextAlignment = TextAlignment.Start,
                TextColor = ColorBySessionTryState(salesSessionTry),
                FontSize = sessionTitleFontSize,
                FontFamily = (string)(OnPlatform<string>)Application.Current.Resources["Font-Bold"]
            };
            textStackLayout.Children.Add(sessionTitleLabel);

            var sessionSubtitle = salesSessionTry.SubTitle;
            // Only a null or empty subtitle skips the row. A whitespace-only subtitle still adds a
            // label, which is empty after trimming.
            if (!string.IsNullOrEmpty(sessionSubtitle))
            {
                var subtitleColor = ThemeConfiguration.GetTimelineItemSubtitleColor();

                var sessionSubtitleLabel = new Label
                {
                    Text = sessionSubtitle.Trim().ToUpper(),
                    HorizontalTextAlignment = TextAlignment.Start,
                    TextColor = subtitleColor,
                    FontSize = (double)Application.Current.Resources["FontSizeExtraSmall"],
                    FontFamily = (string)(OnPlatform<string>)Application.Current.Resources["Font-Light"]
                };
                textStackLayout.Children.Add(sessionSubtitleLabel);
            }

            // The stack is added after the background, so it shares the grid cell and draws on top
            // of the picture.
            container.Children.Add(textStackLayout);

            return container;
        }

        /// <summary>
        /// Maps the four known states to theme colours. Any other state keeps the black default set
        /// above.
        /// </summary>
        private Color ColorBySessionTryState(SalesSessionTry salesSessionTry)
        {
            var sessionTryColor = Color.FromHex("#000000");

            switch (salesSessionTry.State)
            {
                case SalesSessionTryState.ACTIVE:
                    sessionTryColor = ThemeConfiguration.GetTimelineActiveSessionColor();
                    break;
                case SalesSessionTryState.PLAYED:
                    sessionTryColor = ThemeConfiguration.GetTimelinePlayedSessionColor();
                    break;
                case SalesSessionTryState.EVALUATION:
                    sessionTryColor = ThemeConfiguration.GetTimelineEvaluationSessionColor();
                    break;
                case SalesSessionTryState.LOCKED:
                    sessionTryColor = ThemeConfiguration.GetTimelineLockedSessionColor();
                    break;
                default:
                    break;
            }

            return sessionTryColor;
        }

        /// <summary>
        /// True when a 360-wide card would leave less than 40 units of total side space, which
        /// means Width is below 400.
        /// </summary>
        private bool IsExecutingWithLowWidthSpacing()
        {
            return (Width - CONTAINER_MINIMUM_LATERAL_SPACING) < CONTAINER_DEFAULT_WIDTH_REQUEST;
        }
    }
}
