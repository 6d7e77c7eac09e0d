/*
 * Slot game bar buttons with values 0 to 8, one per button, not in declaration order.
 */
namespace LionOfNemea.UI
{
    public enum SlotGameBarButton
    {
        Start,
        Paytable = 8,
        Gamble = 3,
        Collect = 1,
        Autostart = 4,
        Stop = 5,
        MoreInfo = 2,
        BetInc = 6,
        BetDec = 7,
    }
}
