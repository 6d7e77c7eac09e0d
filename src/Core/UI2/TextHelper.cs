/*
 * Gives the UI2 widgets the two text drawing calls of Core.UI.TextHelper, taking UI2's own
 * TextAlignment.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LionOfNemea.Core.UI2
{
    /// <summary>
    /// Text drawing for the UI2 widgets; hands on to Core.UI.TextHelper.
    /// </summary>
    public static class TextHelper
    {
        public static void DrawText(SpriteBatch batch, SpriteFont font, string text, Vector2 position,
            TextAlignment alignment, float scale, Color color)
        {
            // The cast converts by numeric value, so each UI2 TextAlignment member must share its
            // value with the UI member of the same meaning.
            UI.TextHelper.DrawText(batch, font, text, position, (UI.TextAlignment)alignment, scale, color);
        }

        public static void DrawTextEx(SpriteBatch batch, SpriteFont font, string text, Vector2 position,
            TextAlignment alignment, float scale, Color color)
        {
            UI.TextHelper.DrawTextEx(batch, font, text, position, (UI.TextAlignment)alignment, scale, color);
        }
    }
}
