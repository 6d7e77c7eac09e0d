/*
 * Kinds of feature dialog box (start and end) and the text elements such a dialog can show.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using LionOfNemea.Core.GameObjects;

namespace LionOfNemea.Objects.Lion
{
    public enum DialogBoxType
    {
        FeatureStart,
        FeatureEnd
    }

    public enum DialogElement
    {
        Congrats,
        YouWin,
        FreeGames,
        Credits,
        Garanteed
    }
}
