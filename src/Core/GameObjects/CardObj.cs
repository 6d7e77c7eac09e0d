/*
 * Enumerations for a card game: frames for two decks and four suits, a selected color button, the
 * round outcome, card color and card suit.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using LionOfNemea.Core.Interfaces;

using LionOfNemea.Logic.Lion;

namespace LionOfNemea.Core.GameObjects
{
    public enum CardFrame
    {
        DeckRot,
        DeckBlau,
        Kreuz,
        Pick,
        Herz,
        Karo
    };

    public enum SelectedButton
    {
        None,
        Rot,
        Schwarz,
    }

    public enum CardGameState
    {
        Normal,
        Won,
        Lost
    }

    public enum CardColor
    {
        Rot,
        Schwarz,
    };

    public enum CardType
    {
        /// <summary>
        /// Each suit reuses its CardFrame value. For example, Kreuz is 2, so casting a CardType to
        /// CardFrame gives the matching suit frame.
        /// </summary>
        Kreuz = (int)CardFrame.Kreuz,
        Pick = (int)CardFrame.Pick,
        Herz = (int)CardFrame.Herz,
        Karo = (int)CardFrame.Karo
    };
}
