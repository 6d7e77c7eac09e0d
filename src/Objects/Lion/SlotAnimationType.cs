/*
 * Harp to Wild match SlotSymbol (0–8); WildText is 9, so both scatters sit one higher.
 */
namespace LionOfNemea.Objects.Lion
{
    public enum SlotAnimationType
    {
        None = -1,
        Harp = 0,
        Helmet,
        Ring,
        Column,
        Apple,
        Cup,
        Vase,
        Map,
        Wild,
        WildText,
        Scatter1,
        Scatter2
    }
}
