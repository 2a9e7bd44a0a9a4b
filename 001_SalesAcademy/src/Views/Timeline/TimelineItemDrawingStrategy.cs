/*
 * Base for timeline item drawers. It keeps the configuration, service, height and width handed
 * over by the factory, and it declares the async Draw that subclasses implement to return a view
 * for one session attempt. It also maps session states to the file-name suffixes that subclasses
 * put into image names.
 */
using SalesAcademy.Models.SalesAcademy;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SalesAcademy.Views.Timeline
{
    public abstract class TimelineItemDrawingStrategy
    {
        protected ISalesAcademyService SalesAcademyService;
        protected SalesCourseTimelineConfiguration SalesCourseTimelineConfiguration;
        protected double Height;
        protected double Width;
        /// <summary>
        /// EVALUATION shares the "played" suffix, so evaluation sessions load the same images as
        /// played ones.
        /// </summary>
        Dictionary<SalesSessionTryState, string> SessionTryStateSuffixMap = new Dictionary<SalesSessionTryState, string>()
        {
            { SalesSessionTryState.ACTIVE, "active" },
            { SalesSessionTryState.PLAYED, "played" },
            { SalesSessionTryState.EVALUATION, "played" },
            { SalesSessionTryState.LOCKED, "locked" }
        };

        public abstract Task<View> Draw(SalesSessionTry salesSessionTry);
      
        public TimelineItemDrawingStrategy(SalesCourseTimelineConfiguration salesCourseTimelineConfiguration, ISalesAcademyService salesAcademyService, double height, double width)
        {
            SalesCourseTimelineConfiguration = salesCourseTimelineConfiguration;
            SalesAcademyService = salesAcademyService;
            Height = height;
            Width = width;
        }

        protected string SuffixBySessionTryState(SalesSessionTryState salesSessionTryState)
        {
            // A state missing from the map falls back to the "locked" suffix, so an image name is
            // always produced.
            if (!SessionTryStateSuffixMap.ContainsKey(salesSessionTryState))
            {
                return SessionTryStateSuffixMap.GetValueOrDefault(SalesSessionTryState.LOCKED);
            }

            return SessionTryStateSuffixMap.GetValueOrDefault(salesSessionTryState);
        }
    }
}
