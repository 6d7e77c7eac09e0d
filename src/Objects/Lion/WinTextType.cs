/*
 * Kinds of win text shown: five of a kind, big win and super big win.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using LionOfNemea.Core.GameObjects;
using LionOfNemea.Core.Widgets;

namespace LionOfNemea.Objects.Lion
{
    public enum WinTextType
    {
        FiveOfAKind,
        BigWin,
        SuperBigWin
    }
}
