using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LionOfNemea.Core.UI
{
    /// <summary>
    /// Draws text aligned on a point: left from it, centred on it or ending at it.
    /// </summary>
    public static class TextHelper
    {
        public static void DrawText(SpriteBatch batch, SpriteFont font, string text, Vector2 position,
            TextAlignment alignment, float scale, Color color)
        {
            Vector2 size = font.MeasureString(text) * scale;
            batch.DrawString(font, text, Align(position, size, alignment), color, 0f, Vector2.Zero, scale, SpriteEffects.None, 0f);
        }

        /// <summary>
        /// As DrawText, for any text: characters the font lacks are drawn as spaces.
        /// </summary>
        public static void DrawTextEx(SpriteBatch batch, SpriteFont font, string text, Vector2 position,
            TextAlignment alignment, float scale, Color color)
        {
            DrawText(batch, font, Printable(font, text), position, alignment, scale, color);
        }

        /// <summary>
        /// Draws the lines lineHeight pixels apart, each aligned on the point below the one before.
        /// </summary>
        public static void DrawTextMultiline(SpriteBatch batch, SpriteFont font, string[] lines, int lineHeight, Vector2 position,
            TextAlignment alignment, float scale, Color color)
        {
            for (int i = 0; i < lines.Length; i++)
                DrawTextEx(batch, font, lines[i], position + new Vector2(0, i * lineHeight), alignment, scale, color);
        }

        /// <summary>
        /// The size of the lines: the widest line, and their heights with lineSpacing between them.
        /// </summary>
        public static Vector2 MeasureString(string[] lines, int lineSpacing, SpriteFont font)
        {
            Vector2 result = Vector2.Zero;
            for (int i = 0; i < lines.Length; i++)
            {
                Vector2 size = font.MeasureString(Printable(font, lines[i]));
                result.X = MathHelper.Max(result.X, size.X);
                result.Y += size.Y + (i > 0 ? lineSpacing : 0);
            }
            return result;
        }

        /// <summary>
        /// The text with each character that the font cannot draw replaced by a space.
        /// </summary>
        public static string Printable(SpriteFont font, string text)
        {
            if (font.DefaultCharacter.HasValue)
                return text;
            var result = new StringBuilder(text);
            for (int i = 0; i < result.Length; i++)
                if (result[i] != '\n' && !font.Characters.Contains(result[i]))
                    result[i] = ' ';
            return result.ToString();
        }

        private static Vector2 Align(Vector2 position, Vector2 size, TextAlignment alignment)
        {
            switch (alignment)
            {
                case TextAlignment.taCenter:
                    return new Vector2((int)(position.X - size.X / 2), (int)position.Y);
                case TextAlignment.taRight:
                    return new Vector2((int)(position.X - size.X), (int)position.Y);
                default:
                    return position;
            }
        }
    }
}
