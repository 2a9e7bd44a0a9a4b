/*
 * Kind of timeline entry: assets or card.
 */
namespace SalesAcademy.Models.SalesAcademy.Timeline
{
    public enum SalesTimelineType
    {
        ASSETS,
        CARD
    }
}
