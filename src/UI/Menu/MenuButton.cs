/*
 * A touch button drawn from a vertical strip of frames in one texture, with an optional centred
 * caption. DoLoadContent sizes the button from the texture and builds the normal and highlighted
 * source rectangles. DoHandleInput tracks the pressed look from raw touches and fires the click
 * from a Tap gesture, and DoDraw picks the frame through SrcRect. With AllowDown set, each click
 * flips Down, so the button acts as a toggle that stays highlighted.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using LionOfNemea.Core.Widgets;
using LionOfNemea.Core.Interfaces;
using LionOfNemea.Core.SpriteBatchExt;
using LionOfNemea.Core.UI2;

namespace LionOfNemea.UI.Menu
{
	public class MenuButton: Widget2
	{
		private bool isPressed;
		private bool isKeyDown;
		private Texture2D texture;
		/// <summary>
		/// Number of frames to skip from the top of the texture before the two frames this button
		/// uses.
		/// </summary>
		public int TextureVOffset = 0;
		SpriteFont font;

		public Rectangle Bounds
		{
			get
			{
				return new Rectangle((int)Position.X, (int)Position.Y, Width, Height);
			}
		}

		public bool Enabled
		{
			get
			{
				return enabled;
			}
			set
			{
				if (enabled != value) {
					enabled = value;
					if (!enabled) 
						isPressed = false;
				}
			}
		}
		bool enabled = true;

		public bool AllowDown{ get; set; }
		public bool Down{ get; set; }

		Rectangle[] srcRects = new Rectangle[2];
		public string Caption = "";
		public int TextureCount = 2;
		string textureName;

		public event EventHandler OnClick;

		public MenuButton (IWidgetManager manager, IWidget parent, string textureName): base(manager, parent)
		{
			this.textureName = textureName;
		}

		protected void DoClick()
		{
			if (AllowDown) 
				Down = !Down;
			if (OnClick != null)
				OnClick(this, EventArgs.Empty);
		}

		protected bool IntersectWith(Vector2 position)
		{
			Rectangle rect = new Rectangle((int)position.X - 1, (int)position.Y - 1, 2, 2);
			return Bounds.Intersects(rect);
		}

		protected void InitRects ()
		{
			// Example: a 300 px tall texture with TextureCount 3 gives Height 100; TextureVOffset
			// 1 then puts the normal frame at y 100 and the highlighted one at y 200.
			int y = TextureVOffset * Height;
			for (int i = srcRects.GetLowerBound (0); i <= srcRects.GetUpperBound (0); i++) {
				srcRects [i] = new Rectangle (0, y , Width, Height);
				y += Height;
			}
		}

		protected Rectangle SrcRect
		{
			get
			{
				//0 - Normal, 1 - Highlighted
				if (enabled)		
				{
					if (isPressed)
						return srcRects[1];
					if (AllowDown && Down) 
						return srcRects[1];

					return srcRects[0];
				}
				else
					return srcRects [0];
			}
		}

		protected override void DoLoadContent (ContentManager content)
		{
			texture = content.Load<Texture2D>(textureName);
			font = content.Load<SpriteFont>("Menu/fontMenu");
			Width = texture.Width;
			// Width and Height must be set before InitRects, which cuts the frames from them.
			Height = texture.Height / TextureCount;
			InitRects ();
		}

		public override void UnLoadContent ()
		{
			if (texture != null && !texture.IsDisposed)
				texture.Dispose ();
			texture = null;
			font = null;

			base.UnLoadContent ();
		}

		protected override void DoHandleInput (TouchCollection touchState, List<GestureSample> gestures)
		{
			if (Enabled && texture != null)  
			{
				//process touch
				bool isClicked = false;
				Vector2 pos = Vector2.Zero;
				// Only the first touch that is Pressed or Released decides the pressed look; a
				// press outside the bounds clears it.
				foreach (TouchLocation loc in touchState) 
				{
					if (loc.State == TouchLocationState.Pressed) 
					{
						if (IntersectWith(loc.Position.Transform())) 
						{
							isPressed = true;
							break;
						} 
						else 
						{
							isPressed = false;
							break;
						}
					} 
					else if (loc.State == TouchLocationState.Released) 
					{
						isPressed = false;
						break;
					}
				}

				//Process Gestures
				if (gestures.Count > 0)
				{
					if (gestures[0].GestureType == GestureType.Tap)
					{
						isClicked = true;
						pos = gestures[0].Position.Transform();
					}
				}
				if (isClicked)
				{
					// isKeyDown blocks repeated clicks until an input pass arrives without a Tap.
					if (!isKeyDown && IntersectWith(pos))
					{
						DoClick();
						// Clearing isPressed drops the highlight right after the click.
						isPressed = false;
						isKeyDown = true;
					}
				}
				else 
				{
					isKeyDown = false;
				}
			}
		}

		protected override void DoDraw (SpriteBatch spriteBatch, Color color)
		{
			font.Spacing = 2;
			spriteBatch.Begin ();
			// A disabled button is drawn at half of the passed colour.
			try 
			{
				//Draw
				spriteBatch.Draw (texture, Position, SrcRect, Enabled ? color : color * 0.5f, 0, Vector2.Zero, Scale, SpriteEffects.None, 0);


				//Draw Caption
				if (Caption != "")
					DrawCaption(spriteBatch, color);
			} 
			finally 
			{
				spriteBatch.End ();
			}
		}

		protected void DrawCaption(SpriteBatch batch, Color color)
		{
			float alpha = 1;
			if (!Enabled) 
				alpha = 0.5f;
			// Caption opacity follows the fade colour's alpha and is halved when disabled; e.g.
			// alpha 255 while disabled gives 0.5.
			float transition = color.A / 255f * alpha;

			// The text is centred on the middle of the scaled width, 11 scaled pixels below the
			// top.
			Vector2 textPos = new Vector2 (Position.X + Width * Scale / 2 + 1, Position.Y + 11 * Scale);
			DrawText (batch, Caption, textPos, Color.White * transition);
		}

		protected void DrawText(SpriteBatch batch, string text, Vector2 position, Color color)
		{
			TextHelper.DrawTextEx (batch, font, text, position, TextAlignment.taCenter, Scale, color);
		}
	}
}
