using System.Globalization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using LionOfNemea.Core.Interfaces;
using LionOfNemea.Core.SpriteBatchExt;
using LionOfNemea.Core.Widgets;

namespace LionOfNemea.Core.UI
{
    /// <summary>
    /// A number drawn in a SpriteFont, ending at X on the line Y, in TextColor.
    /// </summary>
    public class ScoreText : Widget
    {
        private readonly string fontName;
        private SpriteFont font;

        // valuesOffset lifts the digits that many pixels above Y; a number of up to charCountL
        // digits has charOffsetL pixels between its digits, a longer one charOffsetS.
        protected int valuesOffset;
        protected int charOffsetL;
        protected int charOffsetS;
        protected int charCountL;

        public float X;
        public float Y;
        public int Value;
        public Color TextColor = Color.White;

        public ScoreText(IWidgetManager manager, IWidget parent, string fontName)
            : base(manager, parent)
        {
            this.fontName = fontName;
        }

        public override void LoadContent(ContentManager content)
        {
            font = content.Load<SpriteFont>(fontName);
            base.LoadContent(content);
        }

        public override void UnLoadContent()
        {
            font = null;
            base.UnLoadContent();
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (font == null)
                return;
            string text = Value.ToString(CultureInfo.InvariantCulture);
            font.Spacing = text.Length <= charCountL ? charOffsetL : charOffsetS;
            Vector2 size = font.MeasureString(text);
            SpriteBatchExtension.Begin(spriteBatch);
            try
            {
                spriteBatch.DrawString(font, text, new Vector2(X - size.X, Y - size.Y - valuesOffset), TextColor * transitionPosition);
            }
            finally
            {
                spriteBatch.End();
            }
            base.Draw(spriteBatch);
        }
    }
}
