/*
 * Contract for showing the main page and for logging out.
 */
namespace DorsaTia.Interfaces
{
    public interface ILoginManager
    {
        void ShowMainPage();
        void Logout();
    }
}
