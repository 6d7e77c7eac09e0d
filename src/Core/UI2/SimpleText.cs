/*
 * A label widget that draws Text from its Position in the font named by FontName, scaled by both
 * TextScale and the widget's Scale.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using LionOfNemea.Core.Interfaces;
using LionOfNemea.Core.SpriteBatchExt;
using LionOfNemea.Core.Widgets;

namespace LionOfNemea.Core.UI2
{
    /// <summary>
    /// A label: text in the font FontName, drawn from its TopLeft.
    /// </summary>
    public class SimpleText : Widget2
    {
        private SpriteFont font;

        public string FontName = "";
        public string Text = "";
        public Color TextColor = Color.White;
        public float Spacing;
        public float TextScale = 1f;

        public SimpleText(IWidgetManager manager, IWidget parent)
            : base(manager, parent)
        {
        }

        protected override void DoLoadContent(ContentManager content)
        {
            // FontName must be set before content is loaded; a later change has no effect until
            // the next load.
            font = content.Load<SpriteFont>(FontName);
        }

        public override void UnLoadContent()
        {
            font = null;
            base.UnLoadContent();
        }

        protected override void DoDraw(SpriteBatch batch, Color color)
        {
            if (font == null || string.IsNullOrEmpty(Text))
                return;
            // Spacing is set on every draw because the content manager returns the same SpriteFont
            // object for the same asset name, and other widgets may set their own spacing.
            font.Spacing = Spacing;
            SpriteBatchExtension.Begin(batch);
            try
            {
                // Only the alpha of the passed color is used, which fades TextColor without
                // tinting it.
                TextHelper.DrawTextEx(batch, font, Text, Position, TextAlignment.taLeft, TextScale * Scale, TextColor * (color.A / 255f));
            }
            finally
            {
                batch.End();
            }
        }
    }
}
