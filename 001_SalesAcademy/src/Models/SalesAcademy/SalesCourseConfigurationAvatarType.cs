/*
 * Chooses whether course avatars are automatic or taken from assets.
 */
namespace SalesAcademy.Models.SalesAcademy
{
    public enum SalesCourseConfigurationAvatarType
    {
        Automatic,
        Assets
    }
}
