/*
 * Sets up a 1280x720 window with mouse input treated as touch, builds the menu on BeginRun, and
 * swaps the menu for a LionGame when the Lion button is clicked. On a click, Games_OnClick creates
 * the LionGame, subscribes to its events and calls StartGame. When the game raises OnStartGame,
 * the menu component is removed and disposed. When it raises OnExitGame, ShowMenu builds a new
 * menu and an ad is shown. The menu and lionGame fields hold this state: the menu is null while a
 * game runs, and a non-null lionGame blocks a second start.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using LionOfNemea.Core.Interfaces;
using LionOfNemea.Core.Localization;
using LionOfNemea.Core.Widgets;
using LionOfNemea.UI.Menu;
using LionOfNemea.UI.Menu.Games;
using ZENNEFEN.Core.AdNetworks.LeadBolt;

namespace LionOfNemeaGame.MainLoop
{
    /// <summary>
    /// The program: a 1280x720 window with a stencil buffer, mouse clicks as taps. It shows the menu
    /// of games and the settings; a game started from it replaces it until the game exits.
    /// </summary>
    public class MainLoop : Game
    {
        #region Fields

        private readonly GraphicsDeviceManager graphics;
        /// <summary>
        /// Null from OnStartGame until ShowMenu runs again at OnExitGame.
        /// </summary>
        private IWidgetManager menu;
        /// <summary>
        /// Set from the Lion click until the game exits; while it is set, further clicks start
        /// nothing.
        /// </summary>
        private LionGame lionGame;

        #endregion

        #region Properties

        internal IWidgetManager Menu { get { return menu; } }
        internal LionGame LionGame { get { return lionGame; } }

        #endregion

        #region Methods

        public MainLoop()
        {
            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;
            // Asks for a depth buffer with 8 stencil bits along with the back buffer.
            graphics.PreferredDepthStencilFormat = DepthFormat.Depth24Stencil8;
            Content.RootDirectory = "Content";
            IsMouseVisible = true;
            Window.Title = "Lion of Nemea";
        }

        protected override void Initialize()
        {
            // Mouse clicks arrive as touch points and gestures, so widget input read from
            // TouchPanel works with a mouse.
            TouchPanel.EnableMouseTouchPoint = true;
            TouchPanel.EnableMouseGestures = true;
            base.Initialize();
        }

        /// <summary>
        /// The menu comes once the game is initialized: a component added before is not.
        /// </summary>
        protected override void BeginRun()
        {
            ShowMenu();
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);
            base.Draw(gameTime);
        }

        /// <summary>
        /// The menu: the game buttons with Lion in the first place, and the settings button.
        /// </summary>
        internal void ShowMenu()
        {
            // ShowMenu runs again after each game, so everything is rebuilt here: language
            // support, a new widget manager with its content, and the sounds.
            MultiLanguageSupport.Initialize();
            menu = WidgetManager.CreateInstance(this, "Content");
            menu.CreateContent("menu", "Content");
            var content = menu.ContentByName("default");
            foreach (var sound in new[] { "click", "dialogshow", "menuselect" })
                menu.SoundManager.LoadSound(content, "Core/Sounds/" + sound);

            var games = new GameButtons(menu, null);
            games.Position = new Vector2(84, 40);
            // Slot 0 of the buttons is set to Lion.
            games.Games[0] = MultiGameType.Lion;
            games.OnClick += Games_OnClick;
            var settings = new MenuDialogSettings(menu, null);
            // The dialog starts hidden; only the settings button's click shows it.
            settings.Visible = false;
            var settingsButton = new MenuButton(menu, games, "Menu/btnSettings");
            settingsButton.TopLeft = new Vector2(1060, 580);
            settingsButton.OnClick += (s, e) => settings.Show();

            menu.AddWidget(games);
            menu.AddWidget(settingsButton);
            menu.AddWidget(settings);
            // The game buttons get the focus first.
            menu.FocusWidget(games);
            // As a component, the manager is updated and drawn by the game loop.
            Components.Add(menu);
        }

        private void Games_OnClick(object sender, GameButtonsEventArgs e)
        {
            // Other game types, and clicks while a game exists, do nothing; the click then stays
            // unmarked.
            if (e.GameType != MultiGameType.Lion || lionGame != null)
                return;
            e.Started = true;
            lionGame = new LionGame();
            // The handlers are attached before StartGame, so the events it raises are caught.
            lionGame.OnStartGame += LionGame_OnStartGame;
            lionGame.OnExitGame += LionGame_OnExitGame;
            lionGame.StartGame(this);
        }

        private void LionGame_OnStartGame(object sender, EventArgs e)
        {
            // The manager is removed before it is disposed, so the loop never updates or draws a
            // disposed manager.
            Components.Remove(menu);
            menu.Dispose();
            menu = null;
        }

        private void LionGame_OnExitGame(object sender, EventArgs e)
        {
            // Clearing the field lets the next Lion click start a new game; ShowMenu builds a new
            // manager because the old one was disposed.
            lionGame = null;
            ShowMenu();
            LeadboltAds.ShowAd();
        }

        #endregion
    }
}
