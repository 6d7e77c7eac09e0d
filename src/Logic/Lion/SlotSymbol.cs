/*
 * Reel symbols of the Lion slot game: eight regular symbols, one Wild and two scatter symbols.
 */
using LionOfNemea.Core.Widgets;
using LionOfNemea.GameScreens.Lion;
using LionOfNemea.UI;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LionOfNemea.Logic.Lion
{   
    public enum SlotSymbol
    {
        Harp,
        Helmet,
        Ring,
        Column,
        Apple,
        Cup,
        Vase,
        Map,
        Wild,
        Scatter1,
        Scatter2
    }
}
