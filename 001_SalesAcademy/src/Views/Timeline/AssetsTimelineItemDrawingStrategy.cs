/*
 * Draws a session as a single image, with no text. The file name joins the orientation, the
 * session's timeline asset code and the state suffix, for example "port_" + code + "_locked.png"
 * for a locked session in portrait.
 */
using SalesAcademy.Models.SalesAcademy;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SalesAcademy.Views.Timeline
{
    public class AssetsTimelineItemDrawingStrategy : TimelineItemDrawingStrategy
    {
        public AssetsTimelineItemDrawingStrategy(SalesCourseTimelineConfiguration salesCourseTimelineConfiguration, ISalesAcademyService salesAcademyService, double height, double width) : base(salesCourseTimelineConfiguration, salesAcademyService, height, width)
        {
        }

        public override async Task<View> Draw(SalesSessionTry salesSessionTry)
        {
            var orientation = (Width > Height) ? "land" : "port";
            var suffix = SuffixBySessionTryState(salesSessionTry.State);

            // Orientation follows the same rule as the card strategy: only a width strictly
            // greater than the height counts as landscape.
            var data = await SalesAcademyService.LoadImage(orientation + "_" + salesSessionTry.TimelineAssetCode() + "_" + suffix + ".png");

            var assetInstance = new Image
            {
                Source = data == null ? null : ImageSource.FromStream(() => new System.IO.MemoryStream(data)),
                BindingContext = salesSessionTry
            };

            return assetInstance;
        }
    }
}
