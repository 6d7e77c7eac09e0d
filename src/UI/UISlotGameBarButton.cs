/*
 * A slot game bar button whose look depends on which SlotGameBarButton it represents:
 * DoLoadContent picks the background texture, caption sheet and mirroring from Button. The
 * background texture stacks three frames (normal, highlighted, inactive), chosen by SrcRect, and a
 * caption image is drawn over it. A Tap inside the bounds toggles Down and raises OnClick. Blink
 * makes the background cross-fade between frames using the manager's shared BlinkState, which the
 * Blink setter switches on and off.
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
using LionOfNemea.Core.Localization;

namespace LionOfNemea.UI
{
	public class UISlotGameBarButton: Widget2
	{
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
					if (!enabled) {
						isPressed = false;
						// Disabling also stops blinking and the pressed look.
						Blink = false;
					}
				}
			}
		}
		bool enabled = true;

		public bool AllowDown{ get; set; }
		public bool Down{ get; set; }
		public bool Highlighted{ get; set; }

		public bool Blink
		{
			get
			{
				return blink;
			}
			set
			{
				// Setting true also switches the shared BlinkState back on if it was turned off
				// elsewhere; setting false turns the manager's state off.
				if (blink != value || (value && manager.BlinkState.Enabled != value)) {
					blink = value;
					manager.BlinkState.Enabled = blink;
				}
			}
		}

		private bool isPressed;
		private bool isKeyDown;
		private bool blink;
		Texture2D texture;
		Rectangle[] srcRects = new Rectangle[3];
		int textureCount = 3;
		Texture2D textureCaptions;
		SpriteEffects spriteEffects;

		public SlotGameBarButton Button;

		public event EventHandler OnClick;

		public UISlotGameBarButton (IWidgetManager manager, IWidget parent): base(manager, parent)
		{
		}

		protected void DoClick()
		{
			// Down flips on every click, but SrcRect shows it only when AllowDown is set.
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
			int y = 0;
			for (int i = srcRects.GetLowerBound (0); i <= srcRects.GetUpperBound (0); i++) {
				srcRects [i] = new Rectangle (0, y , Width, Height);
				y += Height;
			}
		}
		
		protected Rectangle SrcRect
		{
			get
			{
				//0 - Normal, 1 - Highlighted 2 - InActive	
				if (enabled) 
				{
					if (isPressed)
						return srcRects [1];
					if (AllowDown && Down) 
						return srcRects [1];
					if (Highlighted)
						return srcRects [1];

					return srcRects [0];
			}
			else
				return srcRects [2];
			}
		}

		protected Rectangle SrcRectCaption
		{
			get
			{
				// Bet caption sheets hold two rows (increase on top, decrease below); the other
				// sheet holds six rows indexed by the Button value, e.g. a 300 px tall sheet and a
				// value of 2 give a 50 px row at y 100.
				if (Button == SlotGameBarButton.BetInc || Button == SlotGameBarButton.BetDec) 
				{
					return new Rectangle (0, (Button == SlotGameBarButton.BetDec ? 1 : 0) * (textureCaptions.Height / 2), textureCaptions.Width, textureCaptions.Height / 2);

				} 
				else
					return new Rectangle (0, (int)Button * (textureCaptions.Height / 6), textureCaptions.Width, textureCaptions.Height / 6);
			}
		}

		protected Color FadeColor(Color color)
		{
			// During this widget's own transition the colour scales by its position; otherwise,
			// while in transition, it follows the parent's alpha.
			if (Transition != null)
				return color * Transition.TransitionPosition;
			if (InTransition){
				if (Parent != null) {
					return color * ((float)Parent.Color.A / 255);
				}
			}

			return color;
		}

		protected override void DoLoadContent (ContentManager content)
		{
			// Non-bet captions come from a localised texture; both bet buttons share one caption
			// sheet.
			if (Button != SlotGameBarButton.BetDec && Button != SlotGameBarButton.BetInc)
				textureCaptions = content.Load<Texture2D>(MultiLanguageSupport.FormatLocalizedTexture("Gamebar", "buttoncaptions"));
				else
					textureCaptions = content.Load<Texture2D>("Gamebar/betCaption");

			//Load Textures
			switch (Button) 
			{
				case SlotGameBarButton.BetInc:
				case SlotGameBarButton.BetDec:
					texture = content.Load<Texture2D>("Gamebar/betButton");
					break;
				case SlotGameBarButton.Paytable:
					texture = content.Load<Texture2D>("Gamebar/btnInfo");
					break;
				default:
					texture = content.Load<Texture2D>("Gamebar/button");
					break;

			}

			if (texture != null) 
			{
				Width = texture.Width;
				Height = texture.Height / textureCount;
			} 
			else 
			{
				// Fallback size used when no texture loaded, so InitRects still gets frames of a
				// known size.
				Width = 80;
				Height = 53;
			}
			InitRects ();

			switch (Button) 
			{
				case SlotGameBarButton.Start:
				case SlotGameBarButton.Collect:
				case SlotGameBarButton.MoreInfo:
				case SlotGameBarButton.BetDec:
					// These buttons draw their background mirrored.
					spriteEffects = SpriteEffects.FlipHorizontally;
					break;

			}
		}

		public override void UnLoadContent ()
		{
			if (textureCaptions != null && !textureCaptions.IsDisposed)
				textureCaptions.Dispose ();
			textureCaptions = null;
			if (texture != null && !texture.IsDisposed)
				texture.Dispose ();
			texture = null;

			base.UnLoadContent ();
		}

		protected override void DoHandleInput (TouchCollection touchState, List<GestureSample> gestures)
		{
			if (Enabled)
			{
				//process touch
				bool isClicked = false;
				Vector2 pos = Vector2.Zero;
				// Only the first Pressed or Released touch decides the pressed look.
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
					if (!isKeyDown && IntersectWith(pos))
					{
						DoClick();
						isPressed = false;
						isKeyDown = true;
						// A click clears both Highlighted and Blink.
						Highlighted = false;
						Blink = false;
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
			// Backgrounds are drawn first and captions over them; the Paytable button has no
			// caption.
			spriteBatch.Begin ();
			try 
			{
				//Draw Button Backgrounds
				if (Blink && manager.BlinkState.Enabled && Enabled) 
				{
					// Blinking draws the normal frame, then the highlighted frame over it at
					// BlinkState.StatePosition opacity, so the two cross-fade.
					spriteBatch.Draw (texture, new Rectangle ((int)Position.X, (int)Position.Y, Width, Height), srcRects[0], color, 0, Vector2.Zero, spriteEffects, 0);
					spriteBatch.Draw (texture, new Rectangle ((int)Position.X, (int)Position.Y, Width, Height), srcRects[1], color * manager.BlinkState.StatePosition, 0, Vector2.Zero, spriteEffects, 0);
				} 
				else 
				{
					// Disabled backgrounds dim to 0.8 of the colour, their captions to 0.5.
					if (texture != null)
					spriteBatch.Draw (texture, new Rectangle ((int)Position.X, (int)Position.Y, Width, Height), SrcRect, Enabled? color : color * 0.8f, 0, Vector2.Zero, spriteEffects, 0);

				}
				//Draw Button Captions
				if (Button != SlotGameBarButton.Paytable)
					spriteBatch.Draw (textureCaptions, Position, SrcRectCaption, Enabled ? color : color * 0.5f);
			} 
			finally 
			{
				spriteBatch.End ();
			}
		}
	}


}
