/*
 * Provides a dialog widget whose size comes from its background texture. It opens centered on the
 * screen (Show) or centered on a given point (ShowEx) with a one-second in-transition and
 * remembers the focused widget. It closes with a 300 ms out-transition and gives focus back to
 * that widget. With ManualLoading, BeginShow and BeginShowEx load content on a thread-pool thread
 * and store the pending call in callstate. NeedUpdate keeps the dialog updating until DoUpdate
 * sees isLoaded and runs the show on the game loop. Once it has closed, a manually loaded dialog
 * unloads its content. Subclasses can veto or prepare a show through DoBeforeShow.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using LionOfNemea.Core.Interfaces;
using LionOfNemea.Core.SpriteBatchExt;
using LionOfNemea.Core.UI2;
using LionOfNemea.Core.Widgets;

namespace LionOfNemea.UI.Menu
{
	internal class MenuDialog : Widget2
	{
		/// <summary>
		/// Widget that had focus before the dialog opened; Close gives focus back to it and then
		/// clears it.
		/// </summary>
		private IWidget savedFocus = null;

        public bool CanClose
        {
            get
            {
                return canClose;
            }
            set
            {
                // The assignment takes effect only while the dialog is hidden; a change made while
                // it is visible is silently ignored.
                if (!this.Visible)
                {
                    canClose = value;
                }
            }
        }
		public bool IsLoaded
		{
			get
			{
				return isLoaded;
			}
		}

        #region ManualLoading
		/// <summary>
		/// Pending deferred show: -1 means none, 0 means Show, and 1 means ShowEx centered on
		/// showExParam.
		/// </summary>
		internal int callstate = -1;
		internal Vector2 showExParam = Vector2.Zero;

		/// <summary>
		/// Also updated while a show waits for its content, so that the show comes on the game loop.
		/// </summary>
		public override bool NeedUpdate
		{
			get
			{
				return base.NeedUpdate || callstate >= 0;
			}
		}
        #endregion

        #region Resources

		private Texture2D textureBackground = null;
        private Texture2D textureCloseButton = null;

		internal MenuDialogIcon dlgIcon = null;
		internal SpriteFont font = null;
		internal SpriteFont fontTitel = null;
        
		/// <summary>
		/// Screen rectangle at unscaled Width and Height, set on each show; taps outside it close
		/// the dialog.
		/// </summary>
		private Rectangle bounds;

		protected string textureName = "";

		#endregion Resources

        #region Props
        protected bool canClose = true;
		public string Caption = "";

        #endregion Props

		#region Code
		public MenuDialog(IWidgetManager manager, IWidget parent) : base(manager, parent)
		{
			// Name of the content manager that the manual-loading threads load from and
			// UnLoadContent unloads.
			ContentName = "menu";
			dlgIcon = new MenuDialogIcon(manager, this);
			dlgIcon.TopLeft = new Vector2(18, 18);
		}

		public void Show()
		{
			if (DoBeforeShow())
			{
				// Integer division centers the dialog, e.g. an 800x480 screen and a 600x300 dialog
				// give TopLeft (100, 90).
				TopLeft = new Vector2(manager.ScreenRect.Width / 2 - Width / 2, manager.ScreenRect.Height / 2 - Height / 2);
				bounds = new Rectangle((int)TopLeft.X, (int)TopLeft.Y, Width, Height);
				// Focus is captured before FocusWidget(this) so that Close can restore the
				// previous widget.
				savedFocus = manager.FocusedWidget;
                var transition = new MenuDialogInTransition();
				transition.Widget = this;
				transition.TransitionTime = TimeSpan.FromSeconds(1.0);
				ExecuteInTransition(transition);
				manager.FocusWidget(this);

				manager.SoundManager.PlaySoundNew("dialogshow");
			}
		}

		public void ShowEx(Vector2 centerAt)
		{
			if (DoBeforeShow())
			{
                // Unlike Show, ShowEx loads missing manual content synchronously from "menu"
                // before it measures Width and Height.
                if (this.ManualLoading && !this.isLoaded)
                {
                    ManualLoadContent(manager.ContentByName("menu"));
                }

				TopLeft = new Vector2(centerAt.X - Width / 2, centerAt.Y - Height / 2);
				bounds = new Rectangle((int)TopLeft.X, (int)TopLeft.Y, Width, Height);
				savedFocus = manager.FocusedWidget;

				var transition = new MenuDialogInTransition();
				transition.Widget = this;
				transition.TransitionTime = TimeSpan.FromSeconds(1);
				ExecuteInTransition(transition);
				manager.FocusWidget(this);

				manager.SoundManager.PlaySoundNew("dialogshow");
			}
		}

		public void BeginShow()
		{
			if (this.ManualLoading && !this.isLoaded)
			{
				 // 0 tells AfterLoaded to call Show once the background load has finished.
				 callstate = 0;

				// InGameLoading stays true until ThreadLoad clears it at the end of the load.
				manager.InGameLoading = true;
				isLoaded = false;
				// The load runs off the game thread; the actual show happens later in DoUpdate.
				System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(ThreadLoad));
			}
			else
			{
				Show();
			}
		}

		public void BeginShowEx(Vector2 centerAt)
		{
			if (this.ManualLoading && !this.isLoaded)
			{
				callstate = 1;
				showExParam = centerAt;

				manager.InGameLoading = true;
				isLoaded = false;
				System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(ThreadLoad));
			}
			else
            {
                ShowEx(centerAt);
			}
		}


		public void Close()
		{
			MenuDialogOutTransition transition = new MenuDialogOutTransition();
			transition.Widget = this;
			transition.TransitionDirection = -1;
			transition.TransitionTime = TimeSpan.FromMilliseconds(300);
			ExecuteOutTransition(transition);
		
			// A null savedFocus, for example Close without a prior show, leaves focus unchanged.
			if (savedFocus != null)
                manager.FocusWidget(savedFocus);

            savedFocus = null;
		}
		
        #region ManualLoading

		/// <summary>
		/// Preloads content without showing; callstate is left alone, so no show follows the load.
		/// </summary>
		public void BeginLoading()
		{
			if (!isLoaded && ManualLoading)
			{
				manager.InGameLoading = true;
				System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(ManualThreadLoad));
			}
		}

		protected void ManualThreadLoad(object stateInfo)
		{
			ManualLoadContent(manager.ContentByName(ContentName));
			isLoaded = true;
			manager.InGameLoading = false;
		}

        #endregion ManualLoading

        protected override void DoLoadContent(ContentManager defaultContent)
        {
            textureBackground = defaultContent.Load<Texture2D>(this.textureName);
			textureCloseButton = defaultContent.Load<Texture2D>("Menu/dlgboxclose");
			
			font = defaultContent.Load<SpriteFont>("Menu/fontMenu");
			fontTitel = defaultContent.Load<SpriteFont>("Menu/fontMenuTitel");
            // The dialog takes its size from the background, so textureName must be set, as
            // subclass constructors do, before content loads.
            Width = textureBackground.Width;
            Height = textureBackground.Height;
            
            base.DoLoadContent(defaultContent);
        }

		public override void UnLoadContent()
		{
            if (textureBackground != null && !textureBackground.IsDisposed)
                textureBackground.Dispose();
            textureBackground = null;

			if (textureCloseButton != null && !textureCloseButton.IsDisposed)
                textureCloseButton.Dispose();
            textureCloseButton = null;
			
            font = null;
			if (fontTitel.Texture != null && !fontTitel.Texture.IsDisposed)
				fontTitel.Texture.Dispose();
			fontTitel = null;

			// Clearing isLoaded makes the next BeginShow or ShowEx load the content again.
			isLoaded = false;
			 // Unloads every asset of the named content manager, not just this dialog's textures.
			 manager.ContentByName(ContentName).Unload();
			GC.Collect();
			GC.WaitForPendingFinalizers();

			base.UnLoadContent();
		}

		protected override void DoDraw(SpriteBatch spriteBatch, Color color)
		{
			SpriteBatchExtension.Begin(spriteBatch);
            try
            {
				font.Spacing = 2;
				fontTitel.Spacing = 0;
				// The caption uses the draw color's alpha so that it fades together with the
				// transitions.
				float alpha = color.A / 255f;
				
				spriteBatch.Draw(textureBackground, this.Position, null, color, 
					0f, Vector2.Zero, this.Scale, SpriteEffects.None, 0f);
                if (canClose)
                {
					// Close button sits 22 units from the right edge and 18 from the top, scaled;
					// e.g. Width 600 and a 40-wide button give an offset of 538.
					spriteBatch.Draw(textureCloseButton, 
						this.Position + new Vector2(this.Width - 22 - textureCloseButton.Width, 18) * this.Scale, null, 
						color, 0f, Vector2.Zero, Scale, SpriteEffects.None, 0f);
				}

				if (Caption != "")
				{
					// Caption starts at (93, 23), or at (28, 23) when no icon is shown.
					Vector2 capPos = new Vector2(93, 23);
					if (dlgIcon.IconType == MenuDialogIconType.icoNone)
						capPos.X -= 65;
					
                    TextHelper.DrawTextEx(spriteBatch, fontTitel, Caption, Position + capPos,
						TextAlignment.taLeft, Scale, Color.Yellow * alpha);
				}
			}
			finally
			{
				spriteBatch.End();
			}
		}

        protected override void DoHandleInput(TouchCollection touchState, List<GestureSample> gestures)
        {
            // A dialog that cannot be closed ignores the back button and taps entirely.
            if (!canClose)
                return;

            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
                Close();

			// A tap on the close button closes the dialog and returns, so the outside-tap check
			// below cannot call Close a second time.
			if (gestures.Count > 0)
				if (gestures[0].GestureType == GestureType.Tap)
				{
					Vector2 pos = SpriteBatchExtension.Transform(gestures[0].Position);

					if (IntersectWithCloseButton(pos))
					{
						Close();
						return;
					}
				}
            
            // Any tap outside the dialog's bounds also closes it.
            if (gestures.Count > 0)
            {
                if (gestures[0].GestureType == GestureType.Tap)
                {
                    Vector2 pos = SpriteBatchExtension.Transform(gestures[0].Position);
                    if (!IntersectsWithDialog(pos))
                    {
                        Close();
                    }
                }
            }
        }

		protected bool IntersectWithCloseButton(Vector2 position)
		{
			// The touch point is treated as a 2x2 rectangle around the tapped position.
			Rectangle touchRect = new Rectangle((int)position.X - 1, (int)position.Y - 1, 2, 2);
            Vector2 pos = this.Position + new Vector2(this.Width - 22 - textureCloseButton.Width, 18);
			Rectangle closeButtonRect = new Rectangle((int)pos.X, (int)pos.Y, textureCloseButton.Width, textureCloseButton.Height);
			// Inflate grows the hit area by 20 on each side, e.g. a 40x40 button becomes 80x80.
			closeButtonRect.Inflate(20, 20);
			return closeButtonRect.Intersects(touchRect);
		}
        protected bool IntersectsWithDialog(Vector2 position)
        {
            Rectangle touchRect = new Rectangle((int)position.X - 1, (int)position.Y - 1, 2, 2);
            return bounds.Intersects(touchRect);
        }

        protected internal override void DoAfterOutTransition()
        {
            // Manually loaded dialogs free their content only after the out-transition has
            // finished drawing.
            if (ManualLoading)
                UnLoadContent();

            base.DoAfterOutTransition();
        }
		
        protected void ThreadLoad(object stateInfo)
        {
			ContentManager content = manager.ContentByName(ContentName);
			// The content manager is locked for the duration of the load.
			lock (content)
				ManualLoadContent(content);
			// isLoaded is set only after loading, and DoUpdate polls it to start the deferred
			// show.
			isLoaded = true;
			manager.InGameLoading = false;
        }

		protected override void DoUpdate(GameTime gameTime)
		{
			if (callstate >= 0 && isLoaded)
			{
				AfterLoaded();
				// The reset comes after AfterLoaded because AfterLoaded reads callstate to choose
				// the show; it also lets NeedUpdate drop back.
				callstate = -1;
			}
			base.DoUpdate(gameTime);
		}

		protected virtual void AfterLoaded()
		{
			switch (callstate)
			{
				case 0:
					Show();
					break;

				case 1:
					ShowEx(showExParam);
					break;
			}
		}

		/// <summary>
		/// Returning false cancels the show: position, focus, transition and sound are all left
		/// unchanged.
		/// </summary>
		protected virtual bool DoBeforeShow()
		{
			return true;
		}

		#endregion Code
	}
}
