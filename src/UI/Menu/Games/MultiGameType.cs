/*
 * Games that can be selected in the multi-game menu, with None first at value 0.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;

using LionOfNemea.Core.Widgets;
using LionOfNemea.Core.Interfaces;
using LionOfNemea.Core.UI;
using LionOfNemea.UI.Menu;

namespace LionOfNemea.UI.Menu.Games
{
    public enum MultiGameType
    {
        None,
        Lion,
        Keno,
        Spark,
        Triple
    }
}
