/*
 * Push notification hook with init, plus enable and disable for the user.
 */
namespace SalesAcademy.Services
{
    public interface IPushNotificationService
    {
        void Init();
        void EnableUser();
        void DisableUser();
    }
}
