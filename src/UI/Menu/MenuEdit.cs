/*
 * Provides a display-only text field. It draws one horizontal strip of "Menu/MenuEditFields",
 * picked by textureIndex out of textureCount equal strips, and draws the Text over it. The text is
 * placed by XOffset and YOffset according to Alignment, and everything is scaled by Scale. A
 * disabled field is drawn at half opacity, and the class handles no input.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using LionOfNemea.Core.Interfaces;
using LionOfNemea.Core.SpriteBatchExt;
using LionOfNemea.Core.UI2;
using LionOfNemea.Core.Widgets;

namespace LionOfNemea.UI.Menu
{
	internal class MenuEdit : Widget2
	{
		private string fontName = "";
		
		private Texture2D texture;
		private SpriteFont font;
		private Rectangle sourceRect = Rectangle.Empty;
		private int textureIndex;
		private int textureCount;
		private int height;
		
		public SpriteFont Font
		{
			get
			{
				return this.font;
			}
		}
		
		public Color TextColor = Color.White;
		public int XOffset = 10;
        public int YOffset = 9;
		public int TextSpacing;
		public string Text = "";
		public TextAlignment Alignment = TextAlignment.taLeft;
		public bool Enabled = true;
		
		public MenuEdit(IWidgetManager manager, IWidget parent, string fontName, int textureIndex, int textureCount)
			: base(manager, parent)
		{
			this.fontName = fontName;
			this.textureIndex = textureIndex;
			this.textureCount = textureCount;
		}

		protected override void DoLoadContent(ContentManager defaultContent)
		{
			font = defaultContent.Load<SpriteFont>(fontName);
			texture = defaultContent.Load<Texture2D>("Menu/MenuEditFields");
			// A textureCount of zero or less uses the whole texture as one strip and avoids
			// dividing by zero.
			if (textureCount > 0)
				height = texture.Height /textureCount;
			else
				height = texture.Height;
			// E.g. a 300-high texture with textureCount 3 and textureIndex 1 gives a source strip
			// at y 100 with height 100.
			sourceRect = new Rectangle(0, textureIndex * height, texture.Width, height);
		}

		protected override void DoDraw(SpriteBatch spriteBatch, Color color)
		{
			// Spacing is set on the loaded font before every draw.
			font.Spacing = TextSpacing;
			SpriteBatchExtension.Begin(spriteBatch);
			try
			{
                float alpha = 1;
                if (!Enabled)
                    alpha = 0.5f;
                // Only the draw color's alpha is used; e.g. A = 255 on a disabled field gives an
                // opacity of 0.5.
                float opacity = (color.A/255f) * alpha;

				// The background is tinted white times opacity, so the RGB of the passed color has
				// no effect.
				spriteBatch.Draw(texture, Position, sourceRect, Color.White * opacity, 
					0f, Vector2.Zero, Scale, SpriteEffects.None, 0f);
				
                if (Text != "")
                {
                    Vector2 textPos = Position;
                    // With a texture width of 200 and XOffset 10, the text x offset is 10 for
                    // left, 190 for right and 110 for center, before scaling.
                    if (Alignment == TextAlignment.taLeft)
                        textPos.X += XOffset * Scale;
                    else if (Alignment == TextAlignment.taRight)
                        textPos.X += (texture.Width - XOffset) * Scale;
                    else if (Alignment == TextAlignment.taCenter)
                        textPos.X += (texture.Width / 2 + XOffset) * Scale;

                    textPos.Y += YOffset * Scale;
                    TextHelper.DrawTextEx(spriteBatch, font, Text, textPos,
                        Alignment, Scale, TextColor * opacity);
                }
			}
			finally
			{
				spriteBatch.End();
			}
		}

		public override void UnLoadContent()
		{
			// The font reference is only dropped, while the texture is disposed.
			font = null;

			if (texture != null && !texture.IsDisposed)
				texture.Dispose();
			texture = null;
			
			base.UnLoadContent();
		}
	}
}
