/*
 * Provides a two-state button whose texture holds the unchecked frame on top and the checked frame
 * below. A tap inside its unscaled bounds plays a click sound; if the button was not yet checked,
 * it becomes checked and OnClick is raised. The class only ever sets IsChecked to true. isKeyDown
 * ignores tap gestures that follow a handled one until an update arrives without a tap. Disabled
 * buttons, or buttons whose content is not loaded, ignore input and draw at half color.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using LionOfNemea.Core.Interfaces;
using LionOfNemea.Core.SpriteBatchExt;
using LionOfNemea.Core.UI2;
using LionOfNemea.Core.Widgets;

namespace LionOfNemea.UI.Menu
{
    public class MenuRadioButton : Widget2
	{
		/// <summary>
		/// Set after a handled tap and cleared on the first update that has no tap gesture.
		/// </summary>
		private bool isKeyDown = false;
		private bool enabled = true;
		private Rectangle[] srcRects = new Rectangle[2];

		private Texture2D texture = null;
		
		public bool IsChecked = false;

		public string Caption = "";
		private string textureName;
		
		public Rectangle Bounds
		{
			get
			{
				// Bounds uses unscaled Width and Height, even though drawing applies Scale.
				return new Rectangle((int)Position.X, (int)Position.Y, Width, Height);
			}
		}
		
		public bool Enabled
		{
			get {
				return enabled;
			}
			set
			{
				if (enabled != value)
				{
					enabled = value;
				}
			}
		}

        public MenuRadioButton(IWidgetManager manager, IWidget parent, string textureName)
			: base(manager, parent)
		{
            this.textureName = textureName;
		}

        public event EventHandler OnClick;

		protected void DoClick()
		{
			// The click sound plays on every tap, even when the button is already checked.
			manager.SoundManager.PlaySoundNew("click");
            if (!IsChecked)
            {
                IsChecked = true;
                // OnClick fires only on the change from unchecked to checked.
                if (OnClick != null)
                    OnClick(this, EventArgs.Empty);
            }
		}
		
		protected bool IntersectWith(Vector2 position)
		{
			Rectangle touchRect = new Rectangle((int)position.X - 1, (int)position.Y - 1, 2,2);
			return Bounds.Intersects(touchRect);
		}
		
		protected void InitRects()
		{
			int top = 0;
			// Frame 0 starts at y 0 and frame 1 at y Height, e.g. a 64-high texture gives Height
			// 32 and frames at 0 and 32.
			for (int i = srcRects.GetLowerBound(0); i <= srcRects.GetUpperBound(0); i++)
			{
				srcRects[i] = new Rectangle(0, top, Width, Height);
				top = top + Height;
			}
		}
		
		protected Rectangle SrcRect
		{
			get
			{
				if (IsChecked)
					return srcRects[1];
				return srcRects[0];
			}
		}

		protected override void DoLoadContent(ContentManager content)
		{
			this.texture = content.Load<Texture2D>(this.textureName);
			this.Width = texture.Width;
			// Each frame is half the texture's height because the texture stacks two frames.
			this.Height = texture.Height / 2;
			 
			this.InitRects();
		}

		public override void UnLoadContent()
		{
			if (texture != null && !texture.IsDisposed)
				texture.Dispose();
			texture = null;

			base.UnLoadContent();
		}

        protected override void DoHandleInput(TouchCollection touchState, List<GestureSample> gestures)
		{
            // A null texture means content has not loaded yet, and Width and Height are not yet
            // valid.
            if (!Enabled || texture == null)
                return;
            
			bool isTouch = false;
			Vector2 pos = Vector2.Zero;
			if (gestures.Count > 0)
				if (gestures[0].GestureType == GestureType.Tap)
				{
					isTouch = true;
					pos = SpriteBatchExtension.Transform(gestures[0].Position);
				}

			if (isTouch)
			{
				// Only the first tap after a tap-free update is handled.
				if (!isKeyDown)
				{
					if (IntersectWith(pos))
					{
						DoClick();
						isKeyDown = true;
					}
				}
			}
			else
			{
				isKeyDown = false;
			}
		}

		protected override void DoDraw(SpriteBatch spriteBatch, Color color)
		{
			SpriteBatchExtension.Begin(spriteBatch);
			try
			{
				spriteBatch.Draw(texture, Position, SrcRect, 
					(!Enabled) ? color*0.5f : color,
				    0f, Vector2.Zero, Scale, SpriteEffects.None, 0f);
			}
			finally
			{
				spriteBatch.End();
			}
		}
	}
}
