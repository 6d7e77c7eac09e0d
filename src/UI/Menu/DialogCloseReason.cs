/*
 * Why a menu dialog closed: the user closed it, a purchase was made, or an error occurred.
 */
namespace LionOfNemea.UI.Menu
{
    public enum DialogCloseReason
    {
        UserClosed,
        Purchased,
        Error,
    }
}
