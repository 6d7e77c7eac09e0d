/*
 * A two-state switch whose texture holds the off and on images side by side, with a caption that
 * moves to the uncovered side. A Tap inside the bounds toggles Checked. A horizontal Flick whose
 * first raw touch lies on the switch moves it toward the flick's direction. Both paths go through
 * DoClick, which plays a click sound, flips Checked and raises OnClick.
 */
using System;
using System.Collections.Generic;
using LionOfNemea.Core.Widgets;
using LionOfNemeaGame.MainLoop;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;
using LionOfNemea.Core.Interfaces;
using LionOfNemea.Core.SpriteBatchExt;
using LionOfNemea.Core.UI2;

namespace LionOfNemea.UI.Menu
{
	public class MenuCheckButton: Widget2
	{
		private bool isKeyDown;
		private Texture2D texture;
		SpriteFont font;

		public bool Checked = false;
		string textureName;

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
				}
			}
		}
		bool enabled = true;

		public string CaptionChecked = "";
		public string CaptionUnChecked = "";

		public event EventHandler OnClick;

		public MenuCheckButton (IWidgetManager manager, IWidget parent, string textureName): base(manager, parent)
		{
			this.textureName = textureName;
		}

		protected void DoClick()
		{
			manager.SoundManager.PlaySoundNew("click");
			Checked = !Checked;
			if (OnClick != null)
				OnClick(this, EventArgs.Empty);
		}

		protected bool IntersectWith(Vector2 position)
		{
			Rectangle rect = new Rectangle((int)position.X - 1, (int)position.Y - 1, 2, 2);
			return Bounds.Intersects(rect);
		}

		protected override void DoLoadContent (ContentManager content)
		{
			texture = content.Load<Texture2D>(textureName);
			font = content.Load<SpriteFont>("Menu/fontMenu");
			Width = texture.Width;
			// Hit testing uses the whole texture size, while drawing uses only a 190×54 slice of
			// it.
			Height = texture.Height;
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
				bool isClicked = false;
				Vector2 pos = Vector2.Zero;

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
					// isKeyDown blocks repeated toggles until an input pass arrives without a Tap.
					if (!isKeyDown && IntersectWith(pos))
					{
						DoClick();
						isKeyDown = true;
					}
				}
				else 
				{
					isKeyDown = false;
				}

				if (gestures.Count > 0) 
				{
					if (gestures [0].GestureType == GestureType.Flick) 
					{
						// The first raw touch location, not the gesture's position, decides
						// whether the flick started on the switch.
						if (touchState.Count > 0) 
						{
							pos = touchState [0].Position.Transform ();
							if (IntersectWith (pos)) 
							{
								// A leftward flick (negative X delta) only unchecks and a
								// rightward one only checks, so flicking toward the current side
								// does nothing.
								if (gestures [0].Delta.X < 0 && Checked == true) 
								{
									DoClick ();
								} 
								else if (gestures [0].Delta.X > 0 && Checked == false) 
								{
									DoClick ();
								}
							}
						}
					}
				}
			}
		}

		protected override void DoDraw (SpriteBatch spriteBatch, Color color)
		{
			font.Spacing = 2;
			spriteBatch.Begin ();
			try 
			{
				//Draw
				spriteBatch.Draw (texture, Position, SourceRect, Enabled ? color : color * 0.5f, 0, Vector2.Zero, Scale, SpriteEffects.None, 0);

				DrawCaption(spriteBatch, color);
			} 
			finally 
			{
				spriteBatch.End ();
			}
		}

		protected void DrawCaption(SpriteBatch batch, Color color)
		{
			Vector2 textPos;
			if (Checked) {
				// Checked captions are centred 58 px in and unchecked ones 136 px in, both 10 px
				// down and scaled with the button.
				textPos = new Vector2 (Position.X + 58 * Scale, Position.Y + 10 * Scale);
			} else {
				textPos = new Vector2 (Position.X + 136 * Scale, Position.Y + 10 * Scale);
			}
			float alpha = 1;
			if (!Enabled) 
				alpha = 0.5f;
			// Opacity follows the fade colour's alpha and is halved when disabled.
			float transition = color.A / 255f * alpha;
			Color textColor = Color.White;

			//Draw Text
			if (Checked) {
				DrawText(batch, CaptionChecked, textPos, textColor * transition);
			} else {
				DrawText(batch, CaptionUnChecked, textPos, textColor * transition);
			}
		}

		protected void DrawText(SpriteBatch batch, string text, Vector2 position, Color color)
		{
			TextHelper.DrawTextEx (batch, font, text, position, TextAlignment.taCenter, Scale, color);
		}

		protected Rectangle SourceRect
		{
			get
			{
				// Unchecked shows the left 190 px of the texture, checked the next 190 px.
				return new Rectangle (Checked ? 190 : 0, 0, 190, 54);
			}
		}

	}
}
