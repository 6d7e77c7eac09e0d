/*
 * Shows a 3×3 grid of game tiles cut from one sprite sheet and turns a tap on a tile into an
 * OnClick event carrying that tile's MultiGameType. Draw and IntersectWith walk the Games array
 * with the same layout steps, so a tile's hit area matches where it is drawn. HandleInput marks
 * the tapped tile as selected and reads the handler's Started flag. When it is set, the highlight
 * stays, a sound plays and further input is locked out.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;
using LionOfNemea.Core.Widgets;
using LionOfNemea.Core.Interfaces;
using LionOfNemea.Core.SpriteBatchExt;
using LionOfNemea.Core.UI2;
using LionOfNemea.UI.Menu.Games;

namespace LionOfNemea.UI.Menu
{
	/// <summary>
	/// Carries the tapped game to OnClick handlers; a handler sets Started to true to report that
	/// the game was launched, which locks the grid.
	/// </summary>
	public class GameButtonsEventArgs: EventArgs
	{
		public MultiGameType GameType;
		public bool Started;

		public GameButtonsEventArgs(MultiGameType type, bool started)
		{
			GameType = type;
			Started = started;
		}
	}

	/// <summary>
	/// Главный диалог приложения со списком игр.
	/// </summary>
	public class GameButtons: Widget
	{
		private Texture2D texture;
		/// <summary>
		/// Latch set when a tap is handled and cleared on the first input pass with no tap, so one
		/// tap fires one click.
		/// </summary>
		private bool isKeyDown;
		private bool locked = false;

		private int width;
		private int height;


		public override Vector2 Position
		{
			get
			{
				return position;
			}
			set
			{
				position = value;
			}
		}
		private Vector2 position = Vector2.Zero;

		int selectedIndex = -1;
		/// <summary>
		/// One entry per tile in row-major order; tiles holding MultiGameType.None are drawn but
		/// never report a hit.
		/// </summary>
		public MultiGameType[] Games = new MultiGameType[9];

		public event EventHandler<GameButtonsEventArgs> OnClick;


		public GameButtons (IWidgetManager manager, IWidget parent):base(manager, parent)
		{
		}

		public override void LoadContent (ContentManager content)
		{
			texture = content.Load<Texture2D> ("Menu/btnGames");
			// The sheet is split into five columns, picked by the game type's numeric value, and
			// two rows: normal on top, selected below.
			width = texture.Width / 5;
			height = texture.Height / 2;

			base.LoadContent (content);
		}

		public override void UnLoadContent ()
		{
			selectedIndex = -1;
			if (texture != null && !texture.IsDisposed)
				texture.Dispose ();
			texture = null;

			base.UnLoadContent ();
		}

		public override void Draw (SpriteBatch spriteBatch)
		{
			//Draw Buttons
			spriteBatch.Begin ();
			try 
			{
				Vector2 pos = Position;
				// Tiles step 376 px right, and after indexes 2 and 5 the row wraps 200 px down;
				// e.g. index 4 lands at Position + (376, 200).
				for (int i = Games.GetLowerBound (0); i <= Games.GetUpperBound (0); i++) 
				{
					spriteBatch.Draw (texture, pos, SourceRect (i, selectedIndex == i), FadeColor);

					//Left Col
					pos.X += 376;

					//Middle Col
					if (i == 2 || i == 5) 
					{
						pos.Y += 200;
						pos.X = Position.X;
					}	
				}
			} 
			finally 
			{
				spriteBatch.End ();
			}

			base.Draw (spriteBatch);
		}

		public override void Update (GameTime gameTime)
		{
			base.Update (gameTime);
		}

		public override void HandleInput (TouchCollection touchState, List<GestureSample> gestures)
		{
			if (locked)
				return;

			//process touch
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
				if (!isKeyDown) 
				{
					int index = -1;
					if (IntersectWith(pos, out index))
					{
						selectedIndex = index;
						isKeyDown = true;
						GameButtonsEventArgs args = new GameButtonsEventArgs(Games[index], false);
						if (OnClick != null)
							OnClick(this, args);
						// Lock only when a handler reported a start; otherwise drop the highlight
						// so no tile stays selected.
						locked = args.Started;
						if (!args.Started)
							selectedIndex = -1;
						else
							manager.SoundManager.PlaySound("menuselect", false);
					}
				}
			}
			else 
			{
				isKeyDown = false;
			}

			base.HandleInput (touchState, gestures);
		}

		protected bool IntersectWith(Vector2 position, out int index)
		{
			index = -1;
			Vector2 pos = Position;
			for (int i = Games.GetLowerBound (0); i <= Games.GetUpperBound (0); i++)
			{
				// The tap is tested as a 2×2 rectangle around the point, and the first tile it
				// overlaps ends the scan, giving false if that tile is None.
				Rectangle touchRect = new Rectangle((int) position.X - 1, (int) position.Y - 1, 2, 2);
				Rectangle buttonRect = new Rectangle((int) pos.X, (int) pos.Y, width, height);

				if (buttonRect.Intersects(touchRect)) 
				{
					if (Games[i] != MultiGameType.None) 
					{
						index = i;					
						return true;
					} 
					else 
					{
						return false;
					}
				}

				//Left Col
				pos.X += 376;

				//Middle Col
				if (i == 2 || i == 5) 
				{
					pos.Y += 200;
					pos.X = Position.X;
				}
			}

			return false;
		}

		protected Rectangle SourceRect(int index, bool selected)
		{
			int y = selected? height: 0;
			// Example: a game value of 3 with 100 px wide tiles gives x = 300, at y 0, or at y =
			// height when selected.
			return new Rectangle ((int)Games[index] * width, y, width, height);
		}
	}
}
