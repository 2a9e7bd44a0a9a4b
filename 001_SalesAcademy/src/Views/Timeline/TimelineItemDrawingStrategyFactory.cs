/*
 * Picks a drawing strategy for a course timeline configuration and passes each strategy the
 * service and the dimensions captured when the factory was built. A CARD timeline gets the card
 * strategy, and every other type gets the asset-image strategy.
 */
using SalesAcademy.Models.SalesAcademy;
using SalesAcademy.Models.SalesAcademy.Timeline;

namespace SalesAcademy.Views.Timeline
{
    public class TimelineItemDrawingStrategyFactory
    {
        private ISalesAcademyService _salesAcademyService;
        private double _height;
        private double _width;

        public TimelineItemDrawingStrategyFactory(ISalesAcademyService salesAcademyService, double height, double width)
        {
            _salesAcademyService = salesAcademyService;
            _height = height;
            _width = width;
        }

        public TimelineItemDrawingStrategy Create(SalesCourseTimelineConfiguration salesCourseTimelineConfiguration)
        {
            // Any TimelineType other than CARD falls through to the asset strategy below.
            if (salesCourseTimelineConfiguration.TimelineType.Equals(SalesTimelineType.CARD))
            {
                return new ConfigurableCardTimelineItemDrawingStrategy(salesCourseTimelineConfiguration, _salesAcademyService, _height, _width);
            }
            else
            {               
                return new AssetsTimelineItemDrawingStrategy(salesCourseTimelineConfiguration, _salesAcademyService, _height, _width);
            }
        }
    }
}
