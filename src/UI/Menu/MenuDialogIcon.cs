/*
 * Draws one of four equal-height icon rows stacked in "Menu/dlgIcons" and selects the row by the
 * numeric value of IconType; icoNone draws nothing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using LionOfNemea.Core.Interfaces;
using LionOfNemea.Core.SpriteBatchExt;
using LionOfNemea.Core.Widgets;

namespace LionOfNemea.UI.Menu
{
	internal class MenuDialogIcon : Widget2
	{
		private Texture2D texture = null;
		private int itemheight = 0;
		
		public MenuDialogIconType IconType = MenuDialogIconType.icoQuery;
		
		public MenuDialogIcon(IWidgetManager manager, IWidget parent)
			: base(manager, parent)
		{
		}
		
		public override void UnLoadContent()
		{
			if (texture != null && !texture.IsDisposed)
				texture.Dispose();
			texture = null;
			
			base.UnLoadContent();
		}
		
		protected override void DoLoadContent(ContentManager defaultContent)
		{
			texture = defaultContent.Load<Texture2D>("Menu/dlgIcons");
			// The texture is split into four rows, e.g. a height of 256 gives rows of 64.
			itemheight = texture.Height/4;
		}
		
		protected override void DoDraw(SpriteBatch spriteBatch, Color color)
		{
			if (IconType == MenuDialogIconType.icoNone)
				return;
			
			SpriteBatchExtension.Begin(spriteBatch);
			try
			{
				// The row is chosen by the enum's integer value, e.g. a value of 2 with 64-high
				// rows gives a source y of 128.
				spriteBatch.Draw(texture, Position, new Rectangle(0, (int)IconType * itemheight, texture.Width, itemheight), color);
			}
			finally
			{
				spriteBatch.End();
			}
		}
	}
}
