/*
 * Runs a red-or-black card gamble shown as an overlay widget that owns its child widgets: a row of
 * previous cards, a reveal animation, a blinking card back, two color buttons and confetti.
 * StartGame deals six cards and sets the stake and the next rung of the winValues ladder. A tap on
 * a color button calls CardGame.Select, which compares the pick with nextCard, climbs the ladder
 * or ends the game, and starts a named manager timer. DoUpdate polls those timers to deal the next
 * round or to raise AfterLoose or AfterWonGame. Content loads on a thread-pool thread through
 * StartLoading and is released after the slide-out transition.
 */
using System;
using System.Collections.Generic;
using LionOfNemea.Core.GameObjects;
using LionOfNemea.Core.Localization;
using LionOfNemea.Core.SpriteBatchExt;
using LionOfNemea.Core.Widgets;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

namespace LionOfNemea.Core.GameObjects{
	/// <summary>
	/// Blinks between two frames of the card texture on a 50 ms timer while enabled. The parent
	/// must be a CardGame, and its textureCard must already be loaded when DoLoadContent runs,
	/// since the frame size comes from it.
	/// </summary>
	public class CardSuspendAnimation : Widget2{
		Texture2D texture;
		CardGame cardGame;
		bool red;
		
		public bool Enabled{
			get{return enabled;}
		}
		
		internal bool enabled = true;
		
		public CardSuspendAnimation (Interfaces.IWidgetManager manager, Interfaces.IWidget parent)
			: base (manager, parent)
		{
			cardGame = (CardGame)parent;
			
			manager.Timer.AddTimer("cardsuspend", TimeSpan.FromMilliseconds(50));
		}
		
		protected override void DoLoadContent (ContentManager content)
		{
			texture = cardGame.textureCard;
			
			// The texture holds six frames side by side. Frame 0 is drawn when red is set and
			// frame 1 otherwise.
			Width = texture.Width / 6;
			Height = texture.Height;
		}
		
		protected override void DoDraw (SpriteBatch spriteBatch, Color color)
		{
			if (enabled){
				var rect = new Rectangle (0, 0, Width, Height);
				if (!red){
					rect.Offset(Width, 0);
				}
				
				SpriteBatchExtension.Begin(spriteBatch);
				try{
					spriteBatch.Draw(texture, Position, rect, color);
				}finally{
					spriteBatch.End();
				}
			}
		}
		
		public override void Update (GameTime gameTime)
		{
			// Each time the 'cardsuspend' timer reports due, the frame flips and the timer
			// restarts, giving a steady blink.
			if (enabled && manager.Timer.CheckTimer("cardsuspend")){
				red = !red;
				
				manager.Timer.StartTimer("cardsuspend");
			}
		}
		
		/// <summary>
		/// Start and Stop switch visibility, blinking and the 'gamblesuspense' sound together.
		/// </summary>
		public void Start()
		{
			Visible = true;
			enabled = true;
			manager.SoundManager.PlaySound("gamblesuspense", true);
		}
		
		public void Stop()
		{
			Visible = false;
			enabled = false;
			manager.SoundManager.StopSound("gamblesuspense");
		}
	}
	
	/// <summary>
	/// Draws the red and black buttons, keeps which one is picked, and turns a tap into
	/// CardGame.Select. The button texture holds four rows of equal height, chosen by SrcRect.
	/// </summary>
	public class CardColorState : Widget2{
		int buttonWidth = 262, buttonHeight = 374;
		
		protected CardGame Cardgame{
			get{return (CardGame)Parent;}
		}
		
		private SelectedButton button;
		public SelectedButton Selected{
			get{return button;}
		}
		
		protected Rectangle SrcRect(CardColor color, bool selected)
		{
			// The row index adds 1 for selected and 2 for Schwarz. An unselected Rot is row 0, and
			// a selected Schwarz is row 3 at y = 3 * buttonHeight.
			int btn = 0;
			if (selected){
				btn = 1;
			}
			if (color == CardColor.Schwarz){
				btn += 2;
			}
			
			return new Rectangle (0, btn * buttonHeight, buttonWidth, buttonHeight);
		}
		
		protected void DrawButton (SpriteBatch batch, CardColor color, bool selected, int x, int y, Color fadeColor)
		{
			batch.Draw(Cardgame.textureButton,
			           new Rectangle(x, y, buttonWidth, buttonHeight),
			           SrcRect(color, selected),
			           fadeColor);
		}
		
		public CardColorState (Interfaces.IWidgetManager manager, Widget2 parent) :
			base (manager, parent)
		{
		}
		
		protected override void DoHandleInput (TouchCollection touchState, List<GestureSample> gestures)
		{
			bool pressed = false;
			Vector2 position = Vector2.Zero;
			
			if (gestures.Count > 0){
				if (gestures[0].GestureType == GestureType.Tap){
					pressed = true;
					position = gestures[0].Position.Transform();
				}
			}
			
			// Only the first gesture counts, and only while no button is selected, so one pick is
			// taken until UnSelect clears it.
			if (pressed && Selected == SelectedButton.None){
				if (IntersectWith(position, SelectedButton.Rot)){
					Cardgame.Select(CardColor.Rot);
				}else if (IntersectWith(position, SelectedButton.Schwarz)){
					Cardgame.Select(CardColor.Schwarz);
				}
			}
		}
		
		protected override void DoLoadContent (ContentManager defaultContent)
		{
			// Replaces the default 262x374 with the real frame size: the full texture width and a
			// quarter of its height.
			buttonWidth = Cardgame.textureButton.Width;
			buttonHeight = Cardgame.textureButton.Height / 4;
		}
		
		protected Rectangle ButtonRect(SelectedButton button)
		{
			switch (button){
				case SelectedButton.Rot:
					return new Rectangle ((int)Position.X, (int)Position.Y, buttonWidth, buttonHeight);
				case SelectedButton.Schwarz:
					// The 519 offset must match the x used for Schwarz in DoDraw, or taps and
					// drawing disagree.
					return new Rectangle ((int)Position.X + 519, (int)Position.Y, buttonWidth, buttonHeight);
				default:
					return Rectangle.Empty;
			}
		}
		
		protected bool IntersectWith (Vector2 position, SelectedButton button)
		{
			var buttonRect = ButtonRect(button);
			
			// A 2x2 rectangle around the tap point is tested for overlap with the button.
			var positionRect = new Rectangle ((int)position.X - 1, (int)position.Y - 1, 2, 2);
			return buttonRect.Intersects(positionRect);
		}
		
		public override void Update (GameTime gameTime)
		{
			base.Update (gameTime);
		}
		
		protected override void DoDraw (SpriteBatch spriteBatch, Color color)
		{
			SpriteBatchExtension.Begin(spriteBatch);
			try{
				DrawButton (spriteBatch, CardColor.Rot, button == SelectedButton.Rot, (int)Position.X, (int)Position.Y, color);
				DrawButton (spriteBatch, CardColor.Schwarz, button == SelectedButton.Schwarz, (int)Position.X + 519, (int)Position.Y, color);
			}finally{
				spriteBatch.End();
			}
		}
		
		public void Select (CardColor color)
		{
			if (color == CardColor.Rot){
				button = SelectedButton.Rot;
			}else{
				button = SelectedButton.Schwarz;
			}
		}
		
		public void UnSelect()
		{
			button = SelectedButton.None;
		}
	}
	
	public class CardGame : Widget2{
		/// <summary>
		/// Counts the separate win tunes, gamblewin1 to gamblewin11; PlayWinSound reuses the last
		/// one beyond that.
		/// </summary>
		const int maxWinCount = 11;
		
		CardFactory cards = new CardFactory();
		List<Card> previousCards = new List<Card>();
		
		internal Texture2D textureBoard;
		internal Texture2D textureCard; internal Texture2D textureCardTiny;
		internal Texture2D textureButton;
		
		Card nextCard; CardsWidget previousCardsWidget;
		
		CardShowAnimation cardAnimation;
		CardSuspendAnimation cardSuspend;
		
		List<Card> gameCards;
		
		bool controlsEnabled = true;
		
		CardColorState colorState;
		
		SpriteFont fontScore;
		
		/// <summary>
		/// Prize ladder: the reached rung becomes the stake and risikoGewinn is the next rung.
		/// Winning at 14000 ends the game as won.
		/// </summary>
		int[] winValues = new int[]
		{ 15, 30, 60, 120, 240, 400, 800, 1200, 2000, 3200, 5200, 8400, 14000 };
		
		string[] text = new string[5];
		
		CardGameState gameState = CardGameState.Normal;
		
		int winIndex = 0;
		
		Widget2VerticalSlideTransition transition = new Widget2VerticalSlideTransition();
		
		Particles.ConfettiEffects confetti;
		
		/// <summary>
		/// Static, so all instances share it, and volatile because ThreadLoading clears it on a
		/// thread-pool thread.
		/// </summary>
		public static volatile bool IsLoading = false;
		
		public string TextureCards = "";
		public string TextureCardsTiny = "";
		public string TextureButton = "";
		public string TextureCardboard = "";
		
		public CardGame (Interfaces.IWidgetManager manager, Interfaces.IWidget parent) :
			base (manager, parent)
		{
			// All assets of this widget and the win tunes load into the 'cardgame' content, so
			// UnLoadContent can unload them together.
			manager.CreateContent("cardgame", "Content");
			
			previousCardsWidget = new CardsWidget(manager, this);
			previousCardsWidget.Visible = false;
			
			cardAnimation = new CardShowAnimation(manager, this);
			cardAnimation.Visible = false;
			cardAnimation.TopLeft = new Vector2(391.0f, 297.0f);
			
			cardSuspend = new CardSuspendAnimation(manager, this);
			cardSuspend.Visible = false;
			cardSuspend.TopLeft = new Vector2(391.0f, 297.0f);
			
			colorState = new CardColorState(manager, this);
			colorState.TopLeft = new Vector2(130.0f, 383.0f);
			colorState.Visible = false;
			
			confetti = new Particles.ConfettiEffects(manager, this);
			
			// Timers are looked up by name: the delay after a won round, the waits before
			// AfterWonGame or AfterLoose, and the confetti repeat.
			manager.Timer.AddTimer("gamble_round", TimeSpan.FromSeconds(1.5));
			manager.Timer.AddTimer("gamble_gewonnen", TimeSpan.FromSeconds(27));
			manager.Timer.AddTimer("gamble_verloren", TimeSpan.FromSeconds(2.5));
			manager.Timer.AddTimer("gamble_particle", TimeSpan.FromSeconds(0.8f));
			manager.Timer.AddTimer("gamble_confetti", TimeSpan.FromSeconds(3));
			
			Width = 976;
			Height = 679;
			
			// Content is loaded only through StartLoading, not with the other widgets.
			ManualLoading = true;
		}
		
		public void StartLoading()
		{
			// The flags are set before queueing, so isLoaded stays false and IsLoading true for
			// the whole time the worker runs.
			IsLoading = true;
			manager.InGameLoading = true;
			isLoaded = false;
			System.Threading.ThreadPool.QueueUserWorkItem(ThreadLoading);
		}
		
		protected void ThreadLoading (object stateInfo)
		{
			// isLoaded turns true only after every asset is in, and the loading flags clear last.
			ManualLoadContent (manager.ContentByName ("cardgame"));
			isLoaded = true;
			manager.InGameLoading = false;
			IsLoading = false;
		}
		
		protected override void DoLoadContent (ContentManager content)
		{			
			// Asset names come from the four public Texture fields, which must be set before
			// loading.
			textureBoard = content.Load<Texture2D>(TextureCardboard);
			
			textureCard = content.Load<Texture2D>(TextureCards);
			textureCardTiny = content.Load<Texture2D>(TextureCardsTiny);
			
			textureButton = content.Load<Texture2D>(TextureButton);
			
			fontScore = content.Load<SpriteFont>("Gamebar/fontMessage");
			
			manager.SoundManager.LoadSound(content, "Core/Sounds/CardGame/gamblesuspense");
			manager.SoundManager.LoadSound(content, "Core/Sounds/CardGame/gamblelost");
			manager.SoundManager.LoadSound(content, "Core/Sounds/overlayclose");
			manager.SoundManager.LoadSound(content, "Core/Sounds/overlayopen");
			InitText();
		}
		
		public override void UnLoadContent ()
		{
			if (textureBoard != null && !textureBoard.IsDisposed){
				textureBoard.Dispose();
			}
			textureBoard = null;
			if (textureCard != null && !textureCard.IsDisposed){
				textureCard.Dispose();
			}
			textureCard = null;
			if (textureCardTiny != null && !textureCardTiny.IsDisposed){
				textureCardTiny.Dispose();
			}
			textureCardTiny = null;
			if (textureButton != null && !textureButton.IsDisposed){
				textureButton.Dispose();
			}
			textureButton = null;
			if (fontScore.Texture != null && !fontScore.Texture.IsDisposed){
				fontScore.Texture.Dispose();
			}
			fontScore = null;
			
			manager.SoundManager.RemoveSound("gamblesuspense");
			manager.SoundManager.RemoveSound("gamblelost");
			manager.SoundManager.RemoveSound("overlayclose");
			manager.SoundManager.RemoveSound("overlayopen");
			
			// Win tunes are loaded lazily by PlayWinSound, so all eleven names are removed whether
			// or not they were played.
			for (int i = 1; i <= maxWinCount; i++){
				manager.SoundManager.RemoveMusic("gamblewin"+i);
			}
			
			manager.ContentByName ("cardgame").Unload();
			
			for (var i = text.GetLowerBound(0); i <= text.GetUpperBound(0); i++){
				text[i] = null;
			}
			
			// gameCards is assigned only in StartGame, so this expects a game to have been
			// started.
			gameCards.Clear();
			gameCards = null;

			// Forces a full collection and waits for finalizers, so memory from the released
			// content is reclaimed before the base class unloads.
			GC.Collect();
			GC.WaitForPendingFinalizers();
			base.UnLoadContent ();
		}
		
		public override void AddedToManager ()
		{
			// Confetti is registered with the manager as its own widget, so it must be removed
			// together with this one.
			manager.AddWidget (confetti);
		}
		
		public override void RemovedFromManager ()
		{
			manager.RemoveWidget (confetti);
		}
		
		protected override void DoUpdate (GameTime gameTime)
		{
			// Once gameover is set, the 27 s win timer or the 2.5 s loss timer started in
			// SelectCard delays AfterWonGame or AfterLoose.
			if (gameover){
				if (gameWon){
					if (manager.Timer.CheckTimerState("gamble_gewonnen")){
						DoAfterWonGame ();
					}
				}else{
					if (manager.Timer.CheckTimerState("gamble_verloren")){
						DoAfterLoose ();
					}
				}
			}else{
				// Runs 1.5 s after a won round. It hides the revealed card, clears the pick,
				// restarts the blink, pushes the next deck card to the front and re-enables
				// controls.
				if (manager.Timer.CheckTimerState("gamble_round")){
					cardSuspend.Start();
					cardAnimation.Visible = false;
					colorState.UnSelect();
					previousCardsWidget.ShowFirstCard = false;
					
					AddCardToPrevious();
					EnableControls();
				}
			}
			
			// Confetti restarts every 3 s for as long as the game is won.
			if (gameWon && manager.Timer.CheckTimer("gamble_confetti")){
				StartConfettiAnimation();
			}
		}
		
		protected internal override void DoAfterOutTransition ()
		{
			// Runs after StopGame's slide-out finishes, so content stays loaded while the widget
			// is still visible.
			UnLoadContent ();
			base.DoAfterOutTransition ();
		}
		
		protected override void DoDraw (SpriteBatch spriteBatch, Color color)
		{
			fontScore.Spacing = 2;
			
			SpriteBatchExtension.Begin(spriteBatch);
			try{
				spriteBatch.Draw(textureBoard, Position, color);
				
				// Normal shows the stake and the prize in the two score slots, Lost shows GAME and
				// OVER there, and Won leaves both empty.
				switch (gameState){
					case CardGameState.Normal:
						UI2.TextHelper.DrawText(spriteBatch, fontScore, risikoEinsatz.ToString(), Position + new Vector2(308.0f, 93.0f), UI2.TextAlignment.taCenter, 1.0f, Color.Yellow);
						UI2.TextHelper.DrawText(spriteBatch, fontScore, risikoGewinn.ToString(), Position + new Vector2(674.0f, 93.0f), UI2.TextAlignment.taCenter, 1.0f, Color.Yellow);
						break;
					case CardGameState.Lost:
						UI2.TextHelper.DrawText(spriteBatch, fontScore, "GAME", Position + new Vector2(308.0f, 93.0f), UI2.TextAlignment.taCenter, 1.0f, Color.Yellow);
						UI2.TextHelper.DrawText(spriteBatch, fontScore, "OVER", Position + new Vector2(674.0f, 93.0f), UI2.TextAlignment.taCenter, 1.0f, Color.Yellow);
						break;
					case CardGameState.Won:
						break;
				}
			}finally{
				spriteBatch.End();
			}
		}
		
		/// <summary>
		/// Color picks arrive through CardColorState calling Select, so this widget handles no
		/// input itself.
		/// </summary>
		protected override void DoHandleInput (TouchCollection touchState, List<GestureSample> gestures)
		{
			
		}
		
		bool gameover = false, gameWon = false, winAnimation = false;
		int winCount  = 0;
		
		int risikoEinsatz, risikoGewinn;
		int punkte;
		
		public int Punkte{
			get{return punkte;}
		}
		
		public int Einsatz{
			get{return risikoEinsatz;}
		}
		
		public int Gewinn{
			get{return risikoGewinn;}
		}
		
		/// <summary>
		/// Collecting is allowed during play or after a win, never after a loss, and only while
		/// controls are on. SelectCard turns them off until the next round or an immediate top win.
		/// </summary>
		public bool CanCollect{
			get{return (!gameover || gameWon) && controlsEnabled;}
		}
		
		public bool CanSelect{
			get{return !gameover && controlsEnabled;}
		}
		
		public bool WinAnimation{
			get{return winAnimation;}
		}
		
		public float OldPunkteGewinn{get;set;}
		
		public bool GameWon{
			get{return gameWon;}
		}
		
		public bool GameOver{
			get{return gameover;}
		}
		
		public void StartGame (int punkteGewinn)
		{
			// Placed above the visible area; the 300 ms in-transition below brings it in.
			TopLeft = new Vector2(152.0f, -657.0f);
			gameState = CardGameState.Normal;
			gameover = false;
			gameWon = false;
			punkte = punkteGewinn;
			OldPunkteGewinn = punkte;
			cards.Shuffle();
			cards.Shuffle();
			gameCards = cards.GetCards();
			
			previousCards.Clear();
			
			// The six dealt cards form the history row, and its first entry is the hidden card to
			// guess. Those six are then removed from the deck.
			for (int i = 0; i < 6; i++){
				previousCards.Add(gameCards[i]);
			}
			gameCards.RemoveRange(0, 6);
			
			nextCard = previousCards[0];
			
			previousCardsWidget.UpdateCards(previousCards);
			previousCardsWidget.ShowFirstCard = false;
			previousCardsWidget.ShowCards(true);
			
			risikoEinsatz = punkteGewinn;
			// Takes the first rung above the stake: a stake of 100 gives 120 with winIndex 3,
			// while a stake of 14000 or more finds none and yields 0.
			risikoGewinn = SetWinValue(risikoEinsatz);
			
			cardAnimation.Visible = false;
			colorState.UnSelect();
			colorState.Visible = true;
			cardSuspend.Start();
			manager.SoundManager.PlaySound("overlayopen", false);
			// Raised before each win tune, so the first win plays gamblewin2.
			winCount = 1;
			
			EnableControls();
			
			gameState = CardGameState.Normal;
			
			transition.TransitionDirection = 1;
			transition.TransitionTime = TimeSpan.FromMilliseconds(300.0);
			transition.Widget = this;
			ExecuteInTransition(transition);
		}
		
		public void StopGame()
		{
			manager.SoundManager.StopSong();
			manager.SoundManager.StopSound("gamblesuspense");
			manager.Timer.StopTimer("gamble_particle");
			manager.Timer.StopTimer("gamble_confetti");
			confetti.Stop();
			manager.SoundManager.PlaySound("overlayclose", false);
			// Focus returns to the parent at once, while the slide-out and the unload in
			// DoAfterOutTransition follow.
			manager.FocusWidget(Parent);
			
			transition.TransitionDirection = -1;
			transition.TransitionTime = TimeSpan.FromMilliseconds(300.0);
			transition.Widget = this;
			ExecuteOutTransition(transition);
		}
		
		public void Select (CardColor color)
		{
			colorState.Select(color);
			SelectCard(color);
		}
		
		public void Select()
		{
			// Picks CardColor 0 when CasinoRNG returns above 50 from its 0..100 call and 1
			// otherwise, then selects like a tap.
			var color = (CardColor)(RNG.CasinoRNG.GetNumber(0, 100)>50 ? 0 : 1);
			Select(color);
		}
		
		#region events
		
		public event EventHandler OnWinRound;
		public event EventHandler OnLoose;
		public event EventHandler AfterLoose;
		public event EventHandler OnWonGame;
		public event EventHandler AfterWonGame;
		public event EventHandler OnExitGame;
		
		protected void DoOnWinRound ()
		{
			if (OnWinRound != null){
				OnWinRound (this, EventArgs.Empty);
			}
		}
		
		protected void DoOnLoose ()
		{
			if (OnLoose != null){
				OnLoose (this, EventArgs.Empty);
			}
		}
		
		protected void DoOnWonGame ()
		{
			if (OnWonGame != null){
				OnWonGame (this, EventArgs.Empty);
			}
		}
		
		protected void DoOnExitGame()
		{
			if (OnExitGame != null){
				OnExitGame(this, EventArgs.Empty);
			}
		}
		
		protected void DoAfterWonGame()
		{
			if (AfterWonGame != null){
				AfterWonGame(this, EventArgs.Empty);
			}
		}
		
		protected void DoAfterLoose()
		{
			if (AfterLoose != null){
				AfterLoose(this, EventArgs.Empty);
			}
		}
		
		#endregion
		
		#region helper functions
		
		internal void AddCardToPrevious()
		{
			// Drops the oldest card at the end and puts the top of the deck first, so the row
			// stays six long and the new first card is the one to guess.
			previousCards.RemoveAt(previousCards.Count - 1);
			previousCards.Insert(0, gameCards[0]);
			gameCards.RemoveAt(0);
			
			nextCard = previousCards[0];
			
			previousCardsWidget.UpdateCards(previousCards);
		}
		
		protected void SelectCard (CardColor color)
		{
			DisableControls();
			
			// On the top rung, a matching pick replaces the card to guess with a new Card. Its
			// CardType is drawn from a range chosen by the color, before the outcome is read from
			// nextCard.
			if (color == nextCard.Color && risikoGewinn >= 14000){
				if (color == CardColor.Rot){
					previousCards[0] = new Card((CardType)RNG.CasinoRNG.GetNumberRange(2, 4));
				}else{
					previousCards[0] = new Card((CardType)RNG.CasinoRNG.GetNumberRange(4, 6));
				}
				previousCardsWidget.UpdateCards(previousCards);
				nextCard = previousCards[0];
			}
			
			bool cardWon = nextCard.Color == color;
			if (cardWon){
				winCount++;
				// A win on the top rung ends the game at once. Points become the full prize,
				// controls come back for collecting, and the 27 s timer and confetti start.
				if (risikoGewinn >= 14000){
					gameover = true;
					gameWon = true;
					manager.Timer.StartTimer("gamble_gewonnen");
					winAnimation = true;
					manager.SoundManager.PlaySong("gamblewintop", false, 1.0f);
					
					StartConfettiAnimation();
					
					gameState = CardGameState.Won;
					punkte = risikoGewinn;
					
					EnableControls();
					
					DoOnWinRound();
				}else{
					PlayWinSound();
				}
			}else{
				manager.SoundManager.PlaySound("gamblelost", false);
				gameState = CardGameState.Lost;
			}
			
			cardSuspend.Stop();
			cardAnimation.Start(nextCard);
			
			previousCardsWidget.ShowFirstCard = true;
			
			// For a loss this runs before gameover is set, so points drop to 0. After a top win
			// gameover is already true, so points stay at the prize.
			UpdatePunkte(cardWon);
			
			if (!gameover){
				if (cardWon){
					manager.Timer.StartTimer("gamble_round");
					DoOnWinRound();
				}else{
					gameover = true;
					manager.Timer.StartTimer("gamble_verloren");
					DoOnLoose();
				}
			}else{
				// A top win raises OnWinRound in the branch above and OnWonGame here, while a loss
				// raises OnLoose once.
				if (cardWon){
					DoOnWonGame();
				}
			}
		}
		
		protected void EnableControls()
		{
			controlsEnabled = true;
		}
		
		protected void DisableControls()
		{
			controlsEnabled = false;
		}
		
		protected void UpdatePunkte(bool won)
		{
			if (!gameover){
				if (won){
					// The reached rung becomes the stake and the prize moves one rung up. At index
					// 3 this gives Einsatz 120, Gewinn 240 and index 4.
					risikoEinsatz = winValues[winIndex];
					risikoGewinn = NextWinValue();
					punkte = risikoEinsatz;
				}else{
					punkte = 0;
				}
			}
		}
		
		protected void PlayWinSound()
		{
			// Tunes 1 to 11 are loaded into the 'cardgame' content on first use. Later wins reuse
			// gamblewin11, which is loaded by then because winCount climbs by one per win.
			if (winCount <= maxWinCount){
				manager.SoundManager.LoadMusic(manager.ContentByName ("cardgame"), "Core/Sounds/CardGame/gamblewin" + winCount);
				manager.SoundManager.PlayMusic("gamblewin" + winCount, false);
			}else{
				manager.SoundManager.PlayMusic("gamblewin11", false);
			}
		}
		
		protected void InitText()
		{
			text[0] = MultiLanguageSupport.GetLocalizedString ("cardgame_betrag");
			text[1] = MultiLanguageSupport.GetLocalizedString ("cardgame_gewinn");
			text[2] = MultiLanguageSupport.GetLocalizedString ("cardgame_verloren");
			text[3] = MultiLanguageSupport.GetLocalizedString ("cardgame_gewonnen");
			text[4] = MultiLanguageSupport.GetLocalizedString ("cardgame_karten");
		}
		
		/// <summary>
		/// Returns the first ladder value strictly above punkte and stores its index; if none is
		/// above, it returns 0 with index 0.
		/// </summary>
		protected int SetWinValue(int punkte)
		{
			for (int i = winValues.GetLowerBound(0); i <= winValues.GetUpperBound(0); i++){
				if (winValues[i] > punkte){
					winIndex = i;
					return winValues[i];
				}
			}
			winIndex = 0;
			return 0;
		}
		
		protected int NextWinValue()
		{
			// Past the last rung the index wraps to 0 and the result is 0.
			winIndex++;
			if (winIndex >= winValues.GetLowerBound(0) && winIndex <= winValues.GetUpperBound(0)){
				return winValues[winIndex];
			}
			winIndex = 0;
			return 0;
		}
		
		protected void StartConfettiAnimation()
		{
			// Restarting the 3 s timer is what makes DoUpdate repeat the confetti.
			confetti.StartRandom();
			confetti.Visible = true;
			
			manager.Timer.StartTimer("gamble_confetti");
		}
		#endregion
	}
}
