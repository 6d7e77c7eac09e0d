/*
 * Icon shown in a menu dialog; icoNone is -1, so icoSettings is 0.
 */
namespace LionOfNemea.UI.Menu
{
    public enum MenuDialogIconType
    {
        icoNone = -1,
        icoSettings,
        icoQuery,
        icoStatement,
        icoWarning,
    }
}
