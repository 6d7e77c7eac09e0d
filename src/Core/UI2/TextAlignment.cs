/*
 * Declares the same three alignment values again, in the UI2 namespace.
 */
using Microsoft.Xna.Framework;

namespace LionOfNemea.Core.UI2
{
    public enum TextAlignment
    {
        taLeft,
        taCenter,
        taRight,
    }
}
