/*
 * Axis a widget slides along: vertical or horizontal.
 */
namespace LionOfNemea.Core.Widgets
{
    public enum SlideDirection
    {        
        SlideVertical,
        SlideHorizontal,
    }
}
