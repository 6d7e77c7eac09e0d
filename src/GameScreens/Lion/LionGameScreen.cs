/*
 * Runs one slot game screen as a state machine over GameState: bar clicks, slot and card-game
 * events, the dialog's close and the shared timer each change the state, after which SwitchButtons
 * sets the bar's buttons for it. A game goes from Normal to GameStarted, and AfterGame then leads
 * to Choose, to the feature dialog or back to Normal. From Choose the win is collected or gambled,
 * and the gamble and pay table each pass through a loading state that Update polls. Free games
 * repeat through FeatureStartAnimation and the timer until none remain, then FeatureEnd.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using LionOfNemea.Core.GameObjects;
using LionOfNemea.Core.Interfaces;
using LionOfNemea.Core.Localization;
using LionOfNemea.Core.Logic;
using LionOfNemea.Core.SpriteBatchExt;
using LionOfNemea.Core.Widgets;
using LionOfNemea.Objects;
using LionOfNemea.Objects.Lion;
using LionOfNemea.Reels.Lion;
using LionOfNemea.UI;

namespace LionOfNemea.GameScreens.Lion
{
    /// <summary>
    /// The Lion of Nemea game: joins the player, the game bar, the reels, the pay table, the card
    /// gamble and the feature dialog, and runs the GameState through their events and the buttons.
    /// </summary>
    internal class LionGameScreen : Widget
    {
        #region Fields

        /// <summary>
        /// Free games given for more than two scatters, both when the feature starts and for each
        /// retrigger inside it.
        /// </summary>
        public const int FreeGames = 10;
        /// <summary>
        /// The one timer that paces automatic starts; a plain StartTimer uses its 600 ms default,
        /// and AfterGame restarts it with 1500 ms between free games.
        /// </summary>
        private const string TimerNext = "tmr_nextgame";

        private readonly Player player;
        private readonly SlotGameBar bar;
        private readonly Slotmachine slot;
        private readonly PayTableScreen payTable;
        private readonly CardGame cardGame;
        private readonly DialogBox dlgBox;
        private readonly WinSound winSound;
        private readonly Notifier notifier;
        private readonly WaitNotifier waitNotifier;
        private GameState state = GameState.Normal;
        private bool autostart;
        /// <summary>
        /// Starts true so an Escape or Back already held when the screen appears does not exit it;
        /// only a fresh press counts.
        /// </summary>
        private bool escapeDown = true;
        /// <summary>
        /// Total free games of the current feature, retriggers included; the bar's first free-game
        /// figure is this minus slot.FeatureCount, e.g. 20 minus 7 gives 13.
        /// </summary>
        private int featureGames;

        #endregion

        #region Properties

        public GameState State { get { return state; } }
        public Player Player { get { return player; } }
        public Slotmachine Slotmachine { get { return slot; } }
        public CardGame CardGame { get { return cardGame; } }
        public DialogBox DialogBox { get { return dlgBox; } }

        #endregion

        #region Methods

        public LionGameScreen(IWidgetManager manager, IWidget parent)
            : base(manager, parent)
        {
            player = new Player(manager, this);
            dlgBox = new DialogBox(manager, this);
            slot = new Slotmachine(manager, this, dlgBox);
            // The slot gets the player and the player gets the bar as its PlayerUI before any game
            // runs.
            slot.Player = player;
            bar = new SlotGameBar(manager, this);
            player.PlayerUI = bar;
            payTable = new PayTableScreen(manager, this, player.Logic);
            payTable.Visible = false;
            // The card gamble's textures: the cards and the tiny cards in 6 frames (two backs, Kreuz,
            // Pick, Herz, Karo), the red and black buttons in 4 rows, and the board.
            cardGame = new CardGame(manager, this);
            cardGame.TextureCards = "CardGame/cards";
            cardGame.TextureCardsTiny = "CardGame/cardstiny";
            cardGame.TextureButton = "CardGame/buttons";
            cardGame.TextureCardboard = "CardGame/board";
            cardGame.Visible = false;
            winSound = new WinSound(manager);
            notifier = new Notifier(manager, this);
            notifier.Visible = false;
            waitNotifier = new WaitNotifier(manager, this);
            waitNotifier.Visible = false;

            // Each child is registered with the manager; the pay table, card game and both
            // notifiers start hidden.
            foreach (IWidget widget in new IWidget[] { slot, bar, payTable, cardGame, dlgBox, notifier, waitNotifier })
                manager.AddWidget(widget);
            manager.Timer.AddTimer(TimerNext, TimeSpan.FromMilliseconds(600));

            bar.OnButtonClick += Bar_OnButtonClick;
            // Each line win updates the bar's line display and adds its pays to the player's win.
            slot.OnLineWin += (s, e) => { bar.UpdateLinePays(e.Line.Index, e.Pays); player.ActionPunkteGewinn(e.Pays, WinLines.LineTime / 2); };
            slot.OnStartWinning += (s, e) => winSound.PlayWinSound(WinLines.LineTime * slot.PayLines.WinCount, slot.PayLines.WinAlert);
            slot.AfterWin += (s, e) => AfterGame();
            // AfterWin and OnFinished can both reach AfterGame; AfterGame's own GameStarted check
            // makes the later call do nothing.
            slot.OnFinished += (s, e) => { if (state == GameState.GameStarted) AfterGame(); };
            cardGame.OnWinRound += (s, e) => player.ActionPunkteGewinn(cardGame.Punkte, false);
            cardGame.OnWonGame += (s, e) => player.ActionPunkteGewinn(cardGame.Punkte, false);
            cardGame.OnLoose += (s, e) => player.ActionPunkteGewinn(0, false);
            // A lost gamble stops the card game and returns to Normal; a won game goes through
            // CollectGamble, which books the win.
            cardGame.AfterLoose += (s, e) => { cardGame.StopGame(); EnterNormal(); };
            cardGame.AfterWonGame += (s, e) => CollectGamble();
            dlgBox.OnClose += DlgBox_OnClose;
            // These handlers are removed again when Escape exits the screen.
            manager.Game.Activated += Game_Activated;
            manager.Game.Deactivated += Game_Deactivated;
        }

        public override void LoadContent(ContentManager content)
        {
            winSound.LoadContent(content);
            manager.SoundManager.LoadSound(content, "Core/Sounds/click");
            manager.SoundManager.LoadSong(content, "Core/Sounds/CardGame/gamblewintop");
            base.LoadContent(content);
        }

        public override void FadeInTransition(TimeSpan time)
        {
            slot.FadeInTransition(time);
            bar.ExecuteInTransition(new Widget2FadeTransition { TransitionDirection = 1, TransitionTime = time });
            player.LogicChanged();
            // Entering the screen always resets to Normal, which can refill credits and sets the
            // bar's buttons.
            EnterNormal();
            base.FadeInTransition(time);
        }

        public override void Update(GameTime gameTime)
        {
            winSound.Update(gameTime);
            // The loading states are polled each frame until the class-level IsLoading flag
            // clears; only then is the content shown and the state advanced.
            if (state == GameState.PayTableLoading && !PayTableScreen.IsLoading)
            {
                payTable.ShowPayTable(slot.Feature);
                state = GameState.PayTable;
                SwitchButtons();
            }
            else if (state == GameState.GambleCardsLoading && !CardGame.IsLoading)
            {
                cardGame.StartGame(player.Logic.PunkteGewinn);
                state = GameState.GambleCards;
                SwitchButtons();
            }
            // SwitchButtons enables Collect once; this re-evaluates it every frame of the gamble
            // from cardGame.CanCollect.
            if (state == GameState.GambleCards)
                bar.EnableButton(SlotGameBarButton.Collect, cardGame.CanCollect);
            // CheckTimerState is true once per expiry, so NextGame runs once per timer run.
            if (manager.Timer.CheckTimerState(TimerNext))
                NextGame();
            base.Update(gameTime);
        }

        public override void HandleInput(TouchCollection touchState, List<GestureSample> gestures)
        {
            bool escape = Keyboard.GetState().IsKeyDown(Keys.Escape) || GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed;
            // The exit fires only on the frame the key goes from up to down, and not again once
            // Exiting.
            if (escape && !escapeDown && state != GameState.Exiting)
            {
                state = GameState.Exiting;
                // Unhooked before exiting so a later activation no longer resumes music or shows
                // the wait notice for this screen.
                manager.Game.Activated -= Game_Activated;
                manager.Game.Deactivated -= Game_Deactivated;
                manager.SoundManager.StopMusicLoop();
                ExitWidget(true, true, TimeSpan.FromMilliseconds(300));
            }
            escapeDown = escape;

            // While the pay table is open, a tap above the bar turns the page; taps on the bar are
            // left to its buttons.
            if (state == GameState.PayTable && gestures.Count > 0 && gestures[0].GestureType == GestureType.Tap
                && gestures[0].Position.Transform().Y < bar.Position.Y)
                payTable.MoveToNextPage();
            base.HandleInput(touchState, gestures);
        }

        #endregion

        #region Game flow

        private void Bar_OnButtonClick(object sender, SlotGameBarEventArgs e)
        {
            switch (e.Button)
            {
                case SlotGameBarButton.Start:
                    if (state == GameState.Normal || state == GameState.Choose)
                        StartGame();
                    break;
                case SlotGameBarButton.Stop:
                    // Stop also ends autostart and cuts the win animation short.
                    SetAutostart(false);
                    slot.Stop();
                    slot.AbortWinAnimation();
                    break;
                case SlotGameBarButton.Autostart:
                    // Autostart follows the button's toggled state; switched on in Normal it
                    // starts at once, elsewhere a later EnterNormal or Choose arms the timer.
                    SetAutostart(bar.ButtonIsDown(SlotGameBarButton.Autostart));
                    if (autostart && state == GameState.Normal)
                        StartGame();
                    break;
                case SlotGameBarButton.Collect:
                    if (state == GameState.Choose)
                        Collect();
                    else if (state == GameState.GambleCards && cardGame.CanCollect)
                        CollectGamble();
                    break;
                case SlotGameBarButton.Gamble:
                    // Gamble works only on a pending win the player may gamble; the card game
                    // loads first and Update starts it.
                    if (state == GameState.Choose && player.CanGamble)
                    {
                        state = GameState.GambleCardsLoading;
                        slot.StopWinAnimation();
                        cardGame.StartLoading();
                        SwitchButtons();
                    }
                    break;
                case SlotGameBarButton.Paytable:
                    if (state == GameState.Normal)
                    {
                        state = GameState.PayTableLoading;
                        payTable.StartLoading();
                        SwitchButtons();
                    }
                    else if (state == GameState.PayTable)
                    {
                        payTable.HidePayTable();
                        EnterNormal();
                    }
                    break;
                case SlotGameBarButton.BetInc:
                case SlotGameBarButton.BetDec:
                    // Bets change only in Normal, never mid-game or while a win waits.
                    if (state == GameState.Normal)
                        player.ActionBetUpdate(e.Button == SlotGameBarButton.BetInc);
                    break;
            }
        }

        /// <summary>
        /// Starts a game: a free game in the feature, else one that takes the bet (a win not yet booked is booked first).
        /// </summary>
        private void StartGame()
        {
            // A pending win is booked first; Collect goes through EnterNormal, so the state is
            // Normal before the checks below.
            if (state == GameState.Choose)
                Collect();
            // Free games need no credits; a normal game the player cannot afford ends autostart
            // and leaves the state as it is.
            if (!slot.Feature && !player.CanPlay)
            {
                SetAutostart(false);
                return;
            }
            slot.StopWinAnimation();
            player.ActionStartGame(slot.Feature);
            bar.UpdateLinePays(0, 0);
            bar.UpdateGamePays(0);
            bar.StatusText = "";
            slot.Start();
            if (slot.Feature)
                bar.UpdateFreeGames(featureGames - slot.FeatureCount, featureGames, 1);
            state = GameState.GameStarted;
            SwitchButtons();
        }

        /// <summary>
        /// A game has shown its wins, or ended without one.
        /// </summary>
        private void AfterGame()
        {
            // Guards against the second of AfterWin and OnFinished, and against either arriving in
            // another state.
            if (state != GameState.GameStarted)
                return;
            bar.UpdateGamePays(slot.PayLines.Gewinn);
            // More than two scatters outside the feature open the feature dialog; DlgBox_OnClose
            // then starts the free games.
            if (slot.ScatterCount > 2 && !slot.Feature)
            {
                state = GameState.FeatureStart;
                SwitchButtons();
                dlgBox.Show(DialogBoxType.FeatureStart, FreeGames);
            }
            else if (slot.Feature)
            {
                if (slot.ScatterCount > 2)
                {
                    // A retrigger adds to both counts, e.g. 3 left of 10 becomes 13 left of 20.
                    slot.FeatureCount += FreeGames;
                    featureGames += FreeGames;
                    player.Logic.UpdateFreispiele(FreeGames);
                }
                // While free games remain, the timer starts the next one after 1500 ms without a
                // button press.
                if (slot.FeatureCount > 0)
                {
                    state = GameState.FeatureStartAnimation;
                    manager.Timer.StartTimer(TimerNext, TimeSpan.FromMilliseconds(1500));
                }
                else
                {
                    // The feature ends: normal reels return, the music stops and the dialog shows
                    // the win; its close moves on to Choose or Normal.
                    state = GameState.FeatureEnd;
                    slot.StopWinAnimation();
                    slot.Feature = false;
                    slot.SwitchFeatureReels(false);
                    player.ActionUpdateFeature(false);
                    bar.FreeGames = false;
                    manager.SoundManager.StopMusicLoop();
                    dlgBox.Show(DialogBoxType.FeatureEnd, player.Logic.PunkteGewinn);
                }
                SwitchButtons();
            }
            else if (player.Logic.PunkteGewinn > 0)
            {
                // An ordinary win waits in Choose; with autostart the timer's NextGame calls
                // StartGame, which collects it first.
                state = GameState.Choose;
                SwitchButtons();
                if (autostart)
                    manager.Timer.StartTimer(TimerNext);
            }
            else
            {
                EnterNormal();
            }
        }

        private void DlgBox_OnClose(object sender, EventArgs e)
        {
            if (state == GameState.FeatureStart)
            {
                slot.StopWinAnimation();
                slot.Feature = true;
                // Both counters start at FreeGames, and the timer's 600 ms default then starts the
                // first free game via NextGame.
                slot.FeatureCount = featureGames = FreeGames;
                slot.SwitchFeatureReels(true);
                player.ActionUpdateFeature(true);
                player.Logic.UpdateFreispiele(FreeGames);
                bar.UpdateFreeGames(0, featureGames, 1);
                manager.SoundManager.PlayMusicLoop("musicloopwait");
                state = GameState.FeatureStartAnimation;
                manager.Timer.StartTimer(TimerNext);
            }
            else if (state == GameState.FeatureEnd && player.Logic.PunkteGewinn > 0)
            {
                // After the feature a win is handled like any other, in Choose.
                state = GameState.Choose;
                SwitchButtons();
                if (autostart)
                    manager.Timer.StartTimer(TimerNext);
            }
            else if (state == GameState.FeatureEnd)
            {
                EnterNormal();
            }
        }

        private void NextGame()
        {
            // FeatureStartAnimation starts a game whether autostart is set or not; Normal and
            // Choose only with autostart, so an expiry after the player left those states does
            // nothing.
            if (state == GameState.FeatureStartAnimation || (autostart && (state == GameState.Normal || state == GameState.Choose)))
                StartGame();
        }

        /// <summary>
        /// Books the win into the credits.
        /// </summary>
        private void Collect()
        {
            player.ActionUpdatePunkteKonto(false);
            slot.StopWinAnimation();
            EnterNormal();
        }

        private void CollectGamble()
        {
            // The card game is stopped before its win is booked and the state returns to Normal.
            cardGame.StopGame();
            Collect();
        }

        /// <summary>
        /// Ready for the next game: the bet fits the credits, and credits that no longer cover the least bet are refilled.
        /// </summary>
        private void EnterNormal()
        {
            state = GameState.Normal;
            player.ActionUpdateEinsatz();
            if (!player.CanPlay)
                SetAutostart(false);
            var logic = player.Logic;
            // Refill only when no win is pending and credits cannot cover minBet on every line,
            // e.g. minBet 1 with 20 lines refills at 19 credits.
            if (logic.PunkteGewinn == 0 && logic.PunkteKonto < logic.minBet * logic.LineCount)
            {
                player.ActionRefill();
                notifier.Show(string.Format(MultiLanguageSupport.GetLocalizedString("notify_refill"), PlayerAccount.RefillValue), TimeSpan.FromSeconds(3));
            }
            bar.StatusText = MultiLanguageSupport.GetLocalizedString("status_gameover");
            SwitchButtons();
            // Re-arms the timer so autostart keeps playing from Normal.
            if (autostart)
                manager.Timer.StartTimer(TimerNext);
        }

        private void SetAutostart(bool value)
        {
            autostart = value;
            // Keeps the bar's Autostart button pressed state in step with the flag, also when code
            // turns autostart off.
            bar.DownButton(SlotGameBarButton.Autostart, value);
        }

        /// <summary>
        /// Shows the buttons that apply in the state.
        /// </summary>
        private void SwitchButtons()
        {
            SlotGameBarButton[] buttons;
            switch (state)
            {
                case GameState.Normal:
                    buttons = new[] { SlotGameBarButton.Start, SlotGameBarButton.Paytable, SlotGameBarButton.Autostart, SlotGameBarButton.BetInc, SlotGameBarButton.BetDec };
                    break;
                case GameState.GameStarted:
                    // Free games have no Stop button.
                    buttons = slot.Feature ? new SlotGameBarButton[0] : new[] { SlotGameBarButton.Stop };
                    break;
                case GameState.Choose:
                    buttons = player.CanGamble ? new[] { SlotGameBarButton.Collect, SlotGameBarButton.Gamble } : new[] { SlotGameBarButton.Collect };
                    break;
                case GameState.GambleCards:
                    buttons = new[] { SlotGameBarButton.Collect };
                    break;
                case GameState.PayTable:
                    buttons = new[] { SlotGameBarButton.Paytable };
                    break;
                default:
                    buttons = new SlotGameBarButton[0];
                    break;
            }
            bar.SwitchButton(buttons);
            // Each listed button is re-enabled, undoing any earlier disabling such as Collect
            // during the gamble.
            foreach (var button in buttons)
                bar.EnableButton(button, true);
            // Paytable shows as pressed only while the table is open.
            bar.DownButton(SlotGameBarButton.Paytable, state == GameState.PayTable);
        }

        private void Game_Deactivated(object sender, EventArgs e)
        {
            manager.SoundManager.PauseMusicLoop();
            // Losing focus pauses the music loop and shows the wait notice until the game is
            // activated again.
            waitNotifier.Show();
        }

        private void Game_Activated(object sender, EventArgs e)
        {
            if (waitNotifier.Enabled)
                waitNotifier.Hide();
            manager.SoundManager.ResumeMusicLoop();
        }

        #endregion
    }
}
