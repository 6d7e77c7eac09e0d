/*
 * Runs one game's life cycle inside a host XNA Game. StartGame first initializes multi-language
 * support, then lets the subclass add its own, creates a widget manager for the subclass's
 * ContentName, calls DoInit, and adds a hidden, focused game screen before registering the manager
 * as a game component. When the manager reports that loading is complete, the screen fades in over
 * 200 ms and OnStartGame is raised. When the screen exits, DoExitGameScreen unhooks the events,
 * removes and disposes the manager, uninitializes language support, forces a garbage collection
 * and then raises OnExitGame.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using LionOfNemea.Core.Interfaces;
using LionOfNemea.Core.Localization;
using LionOfNemea.Core.Logic;
using LionOfNemea.Core.Widgets;

using LionOfNemea.UI.Menu;

namespace LionOfNemea.UI.Menu.Games
{
	internal abstract class MultiGame
	{
        private Game game;
		private Widget gameScreen = null;

        internal IWidgetManager widgetManager = null;
	
		public abstract MultiGameType GameType
		{
			get;
		}
		
        public virtual string GameID()
        {
            return "";
        }

		public IWidgetManager Manager
		{
            get
            {
                return widgetManager;
            }
		}
        
		public event EventHandler OnStartGame = null;
		public event EventHandler OnExitGame = null;

        public void StartGame(Game game)
        {
            this.game = game;
			MultiLanguageSupport.Initialize();
            DoInitializeMultiLanguageSupport();

			// ContentName is read here, so subclasses must be able to supply it before StartGame
			// runs.
			widgetManager = WidgetManager.CreateInstance(game, this.ContentName);
            widgetManager.OnLoadingComplete += new EventHandler(DoWidgetManagerLoadingComplete);
			widgetManager.SoundManager.OnLoading += new EventHandler<SoundManagerLoadingArgs>(DoSoundManagerLoading);

			// DoInit runs after the manager exists but before CreateGameScreen, so subclasses can
			// prepare the manager for the screen.
			DoInit();

            // StartGame sets Visible and hooks OnExitWidget on the result, so subclasses must
            // return a real widget from CreateGameScreen.
            gameScreen = CreateGameScreen();
            gameScreen.Visible = false;
            gameScreen.OnExitWidget += new EventHandler(DoExitGameScreen);
            widgetManager.AddWidget(gameScreen);
            widgetManager.FocusWidget(gameScreen);

			game.Components.Add(widgetManager);
        }
        
		protected abstract string ContentName
		{
			get;
		}
        
		protected virtual void DoSoundManagerLoading(object sender, SoundManagerLoadingArgs e)
		{
		}
		
		protected virtual void DoInitializeMultiLanguageSupport()
		{
		}
		
		protected virtual Widget CreateGameScreen()
		{
			return null;
		}
		
        protected virtual void DoInit()
        {
        }

		protected void DoOnStartGame()
		{
			if (OnStartGame != null)
				OnStartGame(this, EventArgs.Empty);
		}
		
		protected void DoOnExitGame()
		{
			if (OnExitGame != null)
				OnExitGame(this, EventArgs.Empty);
		}

		protected void DoWidgetManagerLoadingComplete(object sender, EventArgs e)
		{
			// The screen was added hidden; it is faded in only after all content has loaded.
			gameScreen.FadeInTransition(TimeSpan.FromMilliseconds(200));

			DoOnStartGame();
		}
		
		protected void DoExitGameScreen(object sender, EventArgs e)
        {
            // Removing a freshly created delegate works because delegates compare equal when their
            // target and method match.
            widgetManager.OnLoadingComplete -= new EventHandler(DoWidgetManagerLoadingComplete);
			widgetManager.SoundManager.OnLoading -= new EventHandler<SoundManagerLoadingArgs>(DoSoundManagerLoading);

            game.Components.Remove(widgetManager);

            gameScreen.OnExitWidget -= new EventHandler(DoExitGameScreen);
            gameScreen = null;

            // The manager is disposed only after it has been taken out of game.Components, so the
            // game no longer updates it.
            widgetManager.Dispose();
            widgetManager = null;
			MultiLanguageSupport.UnInitialize();

            GC.Collect();
            GC.WaitForPendingFinalizers();

			// Subscribers are notified only after all of the game's resources have been released.
			DoOnExitGame();
        }
	}
}
