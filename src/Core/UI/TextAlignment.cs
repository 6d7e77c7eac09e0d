/*
 * Horizontal text alignment options: left, center or right.
 */
namespace LionOfNemea.Core.UI
{
    public enum TextAlignment
    {
        taLeft,
        taCenter,
        taRight,
    }
}
