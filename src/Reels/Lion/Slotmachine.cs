/*
 * Runs one slot-machine spin from result generation to win presentation, and draws the reels.
 * Start draws stop values from the PAR sheet, lets PayLines work out the win and queues the
 * win-animation content to load on a thread-pool thread. Update then moves slotState each frame
 * through Starting, optionally Nudge, Spinning, Finished and Animation, and
 * DoOnWinLinesAnimationFinished sets it back to Ready. stopValues, payLines and the volatile
 * loading flags are shared between the update loop and the loader thread. Initialize and
 * LoadContent must run before the first Draw, because the stencil states and textures are created
 * there.
 */
using System;
using SpriteSheetRuntime;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input.Touch;
using LionOfNemea.Core.RNG;
using LionOfNemea.Core.Interfaces;
using LionOfNemea.Core.SpriteBatchExt;
using LionOfNemea.Core.Widgets;
using LionOfNemea.Core.Logic;
using LionOfNemea.Logic.Lion;
using LionOfNemea.Objects;
using LionOfNemea.Objects.Lion;
using System.Threading;
using System.Collections.Generic;
using LionOfNemea.Core;

namespace LionOfNemea.Reels.Lion
{
	/// <summary>
	/// Widget, das die Slotmachine implementiert.
	/// </summary>
	public class Slotmachine : Widget
	{
		/// <summary>
		/// Sized to the reel and row counts in Initialize; Start and SwitchFeatureReels use it to
		/// produce stop values.
		/// </summary>
		private PARS parSheet = new PARS();
		private Texture2D textureReels;
		private SpriteSheet symbols;
		private List<SlotLine> slotLines;
		/// <summary>
		/// Result of the current spin; the reels, the win calculation and the symbol animations all
		/// read it.
		/// </summary>
		private SlotMatrix stopValues;
		/// <summary>
		/// Holds the last base-game result while feature spins overwrite stopValues, so
		/// SwitchFeatureReels(false) can put it back.
		/// </summary>
		private SlotMatrix oldStopValues;
		private PayLines payLines;
		/// <summary>
		/// Filled from payLines by ToSlotMap in Start, one cell per reel and row.
		/// </summary>
		private int[,] animationMap;
		/// <summary>
		/// Reel-run music asset currently chosen; stays empty until the first base-game spin, and
		/// StopReelRunSound does nothing while it is empty.
		/// </summary>
		private string reelrunAsset = "";
		/// <summary>
		/// Drives the per-frame state machine in Update; Start only acts when it is Ready.
		/// </summary>
		private SlotMachineState slotState;
		private WinLines winLines;
		private WinLinePoints winLinePoints;
		private WinLineInfo winLineInfo;
		/// <summary>
		/// Copied from payLines.WinAlert when the Animation state begins; it decides whether the
		/// Animation state waits on the animation_wait timer.
		/// </summary>
		private bool winalert;
		private AnimationPlayer aniPlayer;
		private SlotAnimations slotAnimations;
		private SlotAnimationsOverlay slotAnimationsOverlay;
		private WinAlertAnimation winalertAnimation;
		private FiveOfAKindAnimation fiveofakind;
		/// <summary>
		/// Volatile because ThreadLoadContent writes the two loading flags on a thread-pool thread
		/// while Update reads them on the game thread.
		/// </summary>
		private volatile bool animationStarted;
		/// <summary>
		/// Set by Stop so the reels get only one stop request per spin; Start clears it.
		/// </summary>
		private bool stopped;
		private bool feature;
		private volatile bool animationLoading;
		private volatile bool animationLoaded;
		private bool shaking;
		private Vector2 shake = Vector2.Zero;
		/// <summary>
		/// Marks that the shake has already ended and the extra 600 ms pause is running, so the
		/// Animation state takes that path only once.
		/// </summary>
		private bool shakewait;
		private bool winLineAnimation;
		private DepthStencilState stencilMask;
		private DepthStencilState stencilTexture;
		private Texture2D textureBlank;
		private DialogBox dlgBox;
		private bool renderDlgBox;
		/// <summary>
		/// True while the minimum wait for three or more scatters runs after all reels have
		/// stopped.
		/// </summary>
		private bool waitforscatter;
		/// <summary>
		/// Makes sure the reel-run music is stopped only once per spin, on the first frame in which
		/// every reel is still.
		/// </summary>
		private bool reelrunstopped;
		/// <summary>
		/// Becomes true only once the win output starts; Start clears it.
		/// </summary>
		private bool canstop;
		private int[] feature_slots = new int[4];
		private SlotMatrix feature_stopValues = new SlotMatrix();

		/// <summary>
		/// Flag, ob die Slotmachine im Shake-Zustand ist
		/// </summary>
		public bool IsShaking
		{
			get { return shaking; }
		}

		/// <summary>
		/// Das Shake-Offset
		/// </summary>
		public Vector2 ShakeValue
		{
			get { return shake; }
		}

		/// <summary>
		/// Gibt stencil-Settings zurück, die intern zu Maskierung verwendet werden
		/// </summary>
		public DepthStencilState StencilMask
		{
			get { return stencilMask; }
		}

		/// <summary>
		/// Gibt stencil-Settings zurück, die intern zu Maskierung verwendet werden
		/// </summary>
		public DepthStencilState StencilTexture
		{
			get { return stencilTexture; }
		}

		/// <summary>
		/// Gibt eine Liste der verwendeten Slotlines zurück
		/// </summary>
		public List<SlotLine> SlotLines
		{
			get { return slotLines; }
		}

		/// <summary>
		/// Flag, um die Winlineinfo anzuzeigen
		/// </summary>
		public bool WinLineInfoVisible
		{
			get { return winLineInfo.Visible; }
			// Acts only on a real change. Showing the panel first ends all symbol animations and
			// unloads their content. Hiding only starts a 100 ms fade-out and does not set Visible
			// here.
			set
			{
				if (winLineInfo.Visible != value)
				{
					if (value)
					{
						StopSlotAnimation();
						winLineInfo.StartLoading();
						winLines.StopAnimation();
					}
					else
					{
						winLineInfo.FadeOutTransition(TimeSpan.FromMilliseconds(100));
					}
				}
			}
		}

		/// <summary>
		/// Interner Zugriff auf Paylines
		/// </summary>
		public PayLines PayLines
		{
			get { return payLines; }
		}

		/// <summary>
		/// Player-Referenz
		/// </summary>
		public Player Player
		{
			get;
			set;
		}

		/// <summary>
		/// Flag ob die Slotmachine im 'gestoppt'-Modus ist
		/// </summary>
		public bool Stopped
		{
			get { return stopped; }
		}

		/// <summary>
		/// Gibt den Slotstate der Maschine zurück
		/// </summary>
		public SlotMachineState SlotState
		{
			get { return slotState; }
		}

		/// <summary>
		/// Gibt interne SlotAnimationen zurück
		/// </summary>
		public SlotAnimations SlotAnimations
		{
			get { return slotAnimations; }
		}

		/// <summary>
		/// Gibt interne AnimationPlayer zurück
		/// </summary>
		public AnimationPlayer AnimationPlayer
		{
			get { return aniPlayer; }
		}

		/// <summary>
		/// Gibt den zuletzt generierten Stoppwert zurück
		/// </summary>
		public SlotMatrix StopValues
		{
			get { return stopValues; }
		}

		/// <summary>
		/// Gibt das WinLinePoints-Objekt zurück
		/// </summary>
		public WinLinePoints WinLinePoints
		{
			get { return winLinePoints; }
		}

		/// <summary>
		/// Gibt das aktuelle ParSheet zurück
		/// </summary>
		public PARS PARSheet
		{
			get { return parSheet; }
		}

		/// <summary>
		/// Gibt die Anzahl der Feature-Spins zurück
		/// </summary>
		public int FeatureCount
		{
			get;
			set;
		}

		public int ScatterCount
		{
			// Reflects the last CalculateWinning call in Start.
			get { return payLines.ScatterCount; }
		}

		/// <summary>
		/// Flag, ob das Slotmachine-Widget Feature-Mode ist
		/// </summary>
		public bool Feature
		{
			get { return feature; }
			set
			{
				// The flag is passed on to winLines and payLines. On entering the feature, the
				// current result is saved, and Start then skips saving during feature spins, so
				// oldStopValues keeps the base-game reels.
				if (feature != value)
				{
					feature = value;
					winLines.Feature = value;
					payLines.Feature = value;
					if (value)
					{
						stopValues.CopyTo(oldStopValues);
					}
				}
			}
		}

		/// <summary>
		/// Flag, ob das Animationsspiel der Winlines läuft
		/// </summary>
		public bool WinlineAnimation
		{
			get { return winLineAnimation; }
		}

		public bool FeatureSymbols;
		public bool AutoStart;

		/// <summary>
		/// Gibt die Anzahl der Gewinnlinien zurück
		/// </summary>
		public int LineCount
		{
			get
			{
				return payLines.LineCount;
			}
			set
			{
				// Runs only when the value differs. It mirrors the count into Player when one is
				// set (the constructor's call runs before any Player exists) and rebuilds the
				// displayed win lines.
				if (value != payLines.LineCount)
				{
					payLines.LineCount = value;
					if (Player != null)
					{
						Player.LineCount = value;
					}
					winLines.UpdateWinLines(payLines, slotLines);
				}
			}
		}

		/// <summary>
		/// Flag, ob die Maschine angehalten werden kann
		/// </summary>
		public bool CanStop
		{
			get { return canstop; }
		}

		/// <summary>
		/// Gibt die Symboltextur zurück
		/// </summary>
		public Texture2D SymbolsTexture
		{
			get { return symbols.Texture; }
		}

		/// <summary>
		/// Symbol an der angegebenen Position zurückgeben
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public Rectangle SymbolsRect(int index)
		{
			return symbols.SourceRectangle(index);
		}

		/// <summary>
		/// CTor, initialisiert ein neues Slotmachine-Widget
		/// </summary>
		/// <param name="manager">Zu verwendender Manager</param>
		/// <param name="parent">Parent-Widget</param>
		public Slotmachine(IWidgetManager manager, IWidget parent, DialogBox dlgbox)
			: base(manager, parent)
		{
			// The reels must exist before SlotAnimations is built, because that object is given
			// the slotLines list.
			slotLines = new List<SlotLine>();
			InitLines();

			stopValues = new SlotMatrix();
			oldStopValues = new SlotMatrix();

			// Picks ways-to-win or classic line evaluation from the global game setting.
			payLines = new PayLines((GameSettings.WaysToWin ? PayLineMode.Ways : PayLineMode.Lines));
			animationMap = new int[SlotMatrix.ReelCount, SlotMatrix.RowCount];
			dlgBox = dlgbox;
			aniPlayer = new AnimationPlayer(manager, this);
			aniPlayer.Visible = true;

			slotAnimations = new SlotAnimations(manager, this, aniPlayer, slotLines, this);
			slotAnimations.Visible = true;

			slotAnimationsOverlay = new SlotAnimationsOverlay(manager, this, slotAnimations);
			slotAnimationsOverlay.Visible = true;

			winLines = new WinLines(manager, this, payLines, slotAnimations, this);
			winLines.Visible = false;
			// These handlers tie winLines back into the state machine; OnAnimationFinished is what
			// returns the machine to Ready after a win.
			winLines.OnWinLineAnimation += DoOnWinLineAnimation;
			winLines.OnAnimationFinished += DoOnWinLinesAnimationFinished;
			winLines.OnAnimationStartLoop += DoOnWinLinesAnimationLoopStart;

			winLineInfo = new WinLineInfo(manager, this);
			winLineInfo.Visible = false;
			
			winLinePoints = new WinLinePoints(manager, this);
			winLinePoints.Visible = false;
			winLinePoints.OnClick += new EventHandler(winLinePoints_OnClick);
			winLinePoints.OnLockClick += new EventHandler(winLinePoints_OnLockClick);

			winalertAnimation = new WinAlertAnimation(manager, this);
			winalertAnimation.Visible = false;

			fiveofakind = new FiveOfAKindAnimation(manager, this);
			fiveofakind.Visible = false;

			// Registered here with a default length; Update restarts it with an explicit 400 ms.
			manager.Timer.AddTimer("timer_scatterwait", TimeSpan.FromMilliseconds(400));
			
			// Default line count. DoInitWidget later replaces it with the count stored in
			// PlayerAccount.
			LineCount = 5;
		}

		void winLinePoints_OnLockClick(object sender, EventArgs e)
		{
			
		}

		/// <summary>
		/// A tap on the line selector ends any win display, adopts the selected line count and
		/// shows the info panel for it.
		/// </summary>
		void winLinePoints_OnClick(object sender, EventArgs e)
		{
			StopWinAnimation();
			LineCount = winLinePoints.SelectedLines;
			winLineInfo.LineCount = LineCount;
			WinLineInfoVisible = true;
		}

		/// <summary>
		/// @see IWidget.Initialize
		/// </summary>
		public override void Initialize()
		{
			// The timers get default lengths here; Update restarts them with the lengths each case
			// needs.
			PARSheet.Initialize(SlotMatrix.ReelCount, SlotMatrix.RowCount);
			manager.Timer.AddTimer("finished_wait", TimeSpan.FromMilliseconds(320));
			manager.Timer.AddTimer("animation_wait", TimeSpan.FromSeconds(2));
			manager.Timer.AddTimer("animation_delay", TimeSpan.FromMilliseconds(500));
			foreach (SlotLine line in slotLines)
			{
				line.Initialize();
			}

			base.Initialize();
		}

		/// <summary>
		/// @see IWidget.LoadContent
		/// </summary>
		/// <param name="content">Zu verwendender Content-Manager</param>
		public override void LoadContent(ContentManager content)
		{
			// InitRenderStateObjects must run here, before the first Draw, because Draw uses both
			// stencil states.
			textureReels = content.Load<Texture2D>("Lion/Backgrounds/reels");
			symbols = content.Load<SpriteSheet>("Lion/Symbols/symbols");
			foreach (SlotLine line in slotLines)
			{
				line.LoadContent(content);
			}

			aniPlayer.LoadAll();
			winLinePoints.LoadContent(content);

			textureBlank = content.Load<Texture2D>("Core/Textures/blank");

			InitRenderStateObjects();

			base.LoadContent(content);
		}

		/// <summary>
		/// @see IWidget.UnloadContent
		/// </summary>
		public override void UnLoadContent()
		{
			// Disposes the symbol sheet's texture and the reel texture directly, then clears the
			// references so a second call skips them.
			if (symbols != null && symbols._texture != null && !symbols._texture.IsDisposed)
				symbols._texture.Dispose();
			symbols = null;
			if (textureReels != null && !textureReels.IsDisposed)
				textureReels.Dispose();
			textureReels = null;

			foreach (SlotLine line in slotLines)
			{
				line.UnLoadContent();
			}

			slotAnimations.UnLoadContent();
			aniPlayer.UnLoadContent();
			winLinePoints.UnLoadContent();

			ReleaseRenderStateObjects();
		}

		/// <summary>
		/// @see IWidget.Update
		/// </summary>
		/// <param name="gameTime">GameTime Objekt</param>
		public override void Update(GameTime gameTime)
		{
			// Reels advance every frame, even while animation content loads.
			foreach (SlotLine line in slotLines)
			{
				line.Update(gameTime);
			}

			// While the loader thread runs, widgets that use the loading content are not updated.
			if (!animationLoading)
			{
				aniPlayer.Update(gameTime);
				winLines.Update(gameTime);
				winLinePoints.Update(gameTime);

				winalertAnimation.Update(gameTime);
			}
			winLineInfo.Update(gameTime);

			// Starting lasts a single frame: a result with nudges runs the nudge phase first,
			// otherwise the reels spin at once.
			if (slotState == SlotMachineState.Starting)
			{
				if (stopValues.NudgeCount > 0)
				{
					StartSlotsNudge();
				}
				else
				{
					StartSlotsSpinning();
				}
			}

			// Waits until every reel that nudges has stopped; reels without a nudge are ignored
			// here.
			if (slotState == SlotMachineState.Nudge)
			{
				bool readyForNextSpin = true; 
				for(int i = 0; i < SlotMatrix.ReelCount; i++ )
                {
                    if (!slotLines[i].Stopped && stopValues.IsNudge(i))
                    {
                        readyForNextSpin = false;
                        break;
                    }
                }
				if(readyForNextSpin)
				{
					StartSlotsSpinning();
				}
			}

			if (slotState == SlotMachineState.Spinning)
			{
				// Despite its name, this becomes true when any reel is still turning, so the block
				// below runs only once all reels are stopped.
				bool finished = false;

				foreach (SlotLine line in slotLines)
				{
					if (!line.Stopped)
					{
						finished = true;
						break;
					}
				}

				if (!finished)
				{

					if (!reelrunstopped)
					{
						StopReelRunSound(false);
						reelrunstopped = true;
					}

					// With three or more scatters, the first stopped frame starts a 400 ms timer
					// and returns. Later frames return until the timer reports expiry. These
					// returns also skip the shake update and base.Update.
					if (payLines.ScatterCount > 2 && !waitforscatter)
					{
						manager.Timer.StartTimer("timer_scatterwait", TimeSpan.FromMilliseconds(400));
						waitforscatter = true;
						return; //min. 400ms scatterwartezeit
					}
					else if (waitforscatter && !manager.Timer.CheckTimer("timer_scatterwait"))
					{
						return; //Scatterwartezeit läuft noch
					}
					waitforscatter = false;
					slotState = SlotMachineState.Finished;
					// Two scatters give a longer pause before evaluation: 500 ms instead of 320
					// ms.
					if (payLines.ScatterCount == 2)
					{
						manager.Timer.StartTimer("finished_wait", TimeSpan.FromMilliseconds(500));
					}
					else
					{
						manager.Timer.StartTimer("finished_wait", TimeSpan.FromMilliseconds(320));
					}
				}
			}
			if (slotState == SlotMachineState.Finished)
			{
				// Win output waits for the background loader, because it needs the loaded
				// animations.
				if (animationLoading) return;

				if (manager.Timer.CheckTimerState("finished_wait"))
				{
					// A win raises OnWin, starts the symbol and win-line animations and enters
					// Animation. Without a win, the finished handler returns the machine to Ready.
					if (payLines.WinCount != 0)
					{
						DoWin();
						StartSlotAnimationByMap();
						winLines.PlayAnimation();

						slotState = SlotMachineState.Animation;
						winalert = payLines.WinAlert;

						// A big win shakes the reels, pauses the music loop and plays scatter
						// music for three or more scatters, or the alert sound otherwise, for 1.8
						// s.
						if (winalert)
						{
							StartShake();
							manager.SoundManager.PauseMusicLoop();
							if (payLines.ScatterCount > 2)
							{
								manager.SoundManager.PlayMusic("winscatter", false);
							}
							else
							{
								manager.SoundManager.PlaySound("winalert", false);
							}
							manager.Timer.StartTimer("animation_wait", TimeSpan.FromSeconds(1.8));
							DoWinAlert();
						}
					}
					else
					{
						DoOnWinLinesAnimationFinished(this, EventArgs.Empty);						
					}
				}
			}
			if (slotState == SlotMachineState.Animation)
			{
				// Without an alert this passes at once. With an alert, the first expiry after 1.8
				// s ends the shake and starts a 600 ms pause, and the next expiry starts the win
				// output, about 2.4 s in all. animationStarted keeps this to once per spin.
				if (!winalert || manager.Timer.CheckTimerState("animation_wait"))
				{
					if (!animationStarted)
					{
						if (payLines.WinAlert && !shakewait)
						{
							StopShake();
							manager.Timer.StartTimer("animation_wait", TimeSpan.FromMilliseconds(600));
							shakewait = true;
							return;
						}
						winLines.PlayWinLineSound();
						animationStarted = true;
						DoOnStartWinning();
						shakewait = false;
						canstop = true;
					}			
				}
			}
			
			// A new random offset is chosen every frame while shaking; StopShake resets it to
			// zero.
			if (IsShaking)
			{
				UpdateShake();
			}
			base.Update(gameTime);
		}

		/// <summary>
		/// @see IWidget.Draw
		/// </summary>
		/// <param name="spriteBatch">Zu verwendender für Zeichnen</param>
		public override void Draw(SpriteBatch spriteBatch)
		{
			// The alert animation and the line selector are drawn first, so the reels are drawn
			// over them.
			winalertAnimation.Draw(spriteBatch);
			if (winLinePoints.Visible)
			{
				winLinePoints.Draw(spriteBatch);
			}

			SpriteBatchExtension.Begin(spriteBatch);
			try
			{
				spriteBatch.Draw(textureReels,
					new Vector2(152, 61 + ReelInfo.ReelOffsY),
					FadeColor);
			}
			finally
			{
				spriteBatch.End();
			}

			// The transparent rectangle is drawn with the mask state, which writes 1 into the
			// stencil buffer over the reel window.
			SpriteBatchExtension.Begin(spriteBatch, SpriteSortMode.Immediate, BlendState.AlphaBlend, null, stencilMask, null);
			try
			{
				Rectangle rect = new Rectangle(
					157,
					65 + ReelInfo.ReelOffsY + 1,
					965, 600);
				spriteBatch.Draw(textureBlank, rect, Color.Transparent);
			}
			finally
			{
				spriteBatch.End();
			}

			// With the Equal test, reels and symbol animations show only where the mask wrote 1,
			// so symbols that scroll past the window are clipped.
			SpriteBatchExtension.Begin(spriteBatch, SpriteSortMode.Immediate, BlendState.AlphaBlend, null, stencilTexture, null);
			try
			{
				foreach (SlotLine line in slotLines)
				{
					line.Draw(spriteBatch);
				}
				slotAnimations.Draw(spriteBatch);
			}
			finally
			{
				spriteBatch.End();
			}

			// Clears the stencil so the overlays below are not masked and the next frame starts
			// from an empty mask.
			manager.GraphicsDevice.Clear(ClearOptions.Stencil, Color.Transparent, 1.0f, 0);
			if (winLines.Visible)
			{
				winLines.Draw(spriteBatch);
			}

			if (winLineInfo.Visible)
			{
				winLineInfo.Draw(spriteBatch);
			}

			foreach (SlotLine line in slotLines)
			{
				line.DrawReelRun(spriteBatch);
			}

			slotAnimations.DrawOverlay(spriteBatch);

			if (renderDlgBox)
			{
				dlgBox.Draw(spriteBatch);
			}
		}

		/// <summary>
		/// @see IWidget.HandleInput
		/// </summary>
		/// <param name="touchState">TouchCollection</param>
		/// <param name="gestures">Liste der gesammelten Gesten</param>
		public override void HandleInput(TouchCollection touchState, List<GestureSample> gestures)
		{
			// Line selection and reel taps are accepted only between spins.
			if (slotState == SlotMachineState.Ready)
			{
				winLinePoints.HandleInput(touchState, gestures);
				HandleReelInput(touchState, gestures);
                
			}
			base.HandleInput(touchState, gestures);
		}

		#region Initialisation Methods

		/// <summary>
		/// @see IWidget.AddedToManager
		/// </summary>
		public override void AddedToManager()
		{
			// The five-of-a-kind animation is a separate widget of the manager, so the manager
			// updates and draws it, not Draw here.
			manager.AddWidget(fiveofakind);
			base.AddedToManager();
		}

		/// <summary>
		/// @see IWidget.RemovedFromManager
		/// </summary>
		public override void RemovedFromManager()
		{
			manager.RemoveWidget(fiveofakind);
			base.RemovedFromManager();
		}

		/// <summary>
		/// @see IWidget.FadeInTransition
		/// </summary>
		/// <param name="time">Länge des Übergangs</param>
		public override void FadeInTransition(TimeSpan time)
		{
			foreach (SlotLine line in slotLines)
			{
				line.FadeInTransition(time);
			}
			winLinePoints.FadeInTransition(time);
			base.FadeInTransition(time);
		}

		/// <summary>
		/// @see IWidget.FadeOutTransition
		/// </summary>
		/// <param name="time">Länge des Übergangs</param>
		public override void FadeOutTransition(TimeSpan time)
		{
			foreach (SlotLine line in slotLines)
			{
				line.FadeOutTransition(time);
			}
			winLinePoints.FadeOutTransition(time);
			winLineInfo.FadeOutTransition(time);
			if (fiveofakind.Visible)
			{
				fiveofakind.FadeOutTransition(time);
			}
			base.FadeOutTransition(time);
		}

		/// <summary>
		/// @see Widget.DoInitWidget
		/// </summary>
		protected override void DoInitWidget()
		{
			LineCount = PlayerAccount.Instance.LineCount;
			base.DoInitWidget();
		}

		#endregion

		#region Init Methods

		/// <summary>
		/// Initialisiert die Slotlines
		/// </summary>
		protected void InitLines()
		{
			// Reels are laid out left to right from x = 157, each ReelInfo.Width + 10 pixels
			// further. Reel 2, for example, starts at 157 + 2 × (Width + 10). All reels share one
			// top edge.
			int slotTop = 65 + ReelInfo.ReelOffsY;
			int slotLeft = 157;

			for (int i = 0; i < SlotMatrix.ReelCount; i++)
			{
				SlotLine line = new SlotLine(manager, this, i);
				line.X = slotLeft;
				line.Y = slotTop;
				line.Visible = false;
				line.OnStop += new EventHandler(DoOnSlotStop);
				slotLines.Add(line);
				slotLeft += ReelInfo.Width + 10;
			}
		}

		#endregion

		#region Slot Methods

		/// <summary>
		/// Entfernt die Win-Animationen
		/// </summary>
		protected void UnloadWinAnimations()
		{
			// Only when a previous load finished: stops the animations, unloads the shared
			// "winanimation" content and forces a full garbage collection to free the memory at
			// once.
			if (animationLoaded)
			{
				winLines.StopAnimation();
				StopSlotAnimation();

				manager.ContentByName("winanimation").Unload();

				GC.Collect();
				GC.WaitForPendingFinalizers();
			}
		}

		/// <summary>
		/// Startet einen neuen Spin
		/// </summary>
		public void Start()
		{
			// These two run even outside Ready, so a call during a spin still blocks stopping and
			// hides the info panel.
			canstop = false;
			WinLineInfoVisible = false;
			if (slotState == SlotMachineState.Ready)
			{
				payLines.Einsatz = Player.Logic.Einsatz;
				payLines.EinsatzLinie = Player.Logic.EinsatzLinie;
				UnloadWinAnimations();
				
				if (!feature)
				{
					// Base-game results are saved before they are overwritten; during the feature
					// the saved base-game result is kept.
					stopValues.CopyTo(oldStopValues);
				}

				stopValues.Generate(PARSheet, feature);

				payLines.Einsatz = Player.Logic.Einsatz;
				payLines.EinsatzLinie = Player.Logic.EinsatzLinie;
				// The win is fixed here from the new stop values, before any reel moves; the spin
				// only shows this result.
				payLines.CalculateWinning(stopValues);
				payLines.ToSlotMap(ref animationMap);

				slotState = SlotMachineState.Starting;
				animationStarted = false;

				if (Feature)
				{
					FeatureCount--;
				}

				Player.ActionUpdateFreispiele();

				stopped = false;
				reelrunstopped = false;
				// Must come after CalculateWinning, because the loader thread reads payLines to
				// decide what to load.
				LoadSlotAnimations();
			}
		}

		/// <summary>
		/// Signalisiert den Slots ob sie stoppen sollen
		/// </summary>
		public void Stop()
		{
			// Works only while the reels spin and once per spin; every reel gets the stop request
			// together.
			if (slotState == SlotMachineState.Spinning && !stopped)
			{
				foreach (SlotLine line in slotLines)
				{
					line.Stop();
				}
				stopped = true;
				manager.SoundManager.PlaySoundNew("reelstop");
			}
		}

		/// <summary>
		/// Startet den Spin der einzelnen Slots
		/// </summary>
		protected void StartSlotsSpinning()
		{
			// Builds a start delay for each reel. Base game without scatters: reels 0, 1, 2, …
			// start at 0, 1, 2, …. Scatters on reels 0 and 1: reel 0 at 0, reel 1 at 1, then 7
			// extra units per reel from there on, so reel 2 starts at 9 and reel 3 at 17. In the
			// feature, reels 1 and 3 add 4 and the others 1, before spinning: 1, 5, 6, 10, 11.
			int delay = 0;
			int scatterCount = 0;
			stopValues.SecondScatterAt();

			for (int i = 0; i < SlotLines.Count; i++)
			{
				// Reels already moved by a nudge are not spun again.
				if (!stopValues.IsNudge(i))
				{
					if (feature && (i == 1 || i == 3))
					{
						delay += 4;
					}
					else
					{
						if (feature)
							delay++;
					}
					slotLines[i].Spin(stopValues, delay);

					if (!feature)
					{
						if (slotLines[i].HasScatter)
						{
							scatterCount++;
						}
						if (i < slotLines.Count - 1)
						{
							delay++;
						}

						if (i >= 1 && scatterCount >= 2)
						{
							delay += 7;
						}
					}
				}
			}
			slotState = SlotMachineState.Spinning;
			PlaySoundReelRun();
		}

		/// <summary>
		/// Each nudging reel starts 152 delay units after the previous one and gets its row 0 and
		/// row 1 values as integers.
		/// </summary>
		protected void StartSlotsNudge()
		{
			int delay = 0;
			for (int i = 0; i < SlotLines.Count; i++)
			{
				if (stopValues.IsNudge(i))
				{
					slotLines[i].Nudge((int)stopValues.GetValues(i, 0), (int)stopValues.GetValues(i, 1), delay);
					delay += 152;
				}
			}
			slotState = SlotMachineState.Nudge;
			manager.SoundManager.PlayMusic("Nudge", false);
		}

		/// <summary>
		/// Startet das Laden des Contents der Animationen von der Win-Animation
		/// </summary>
		public void LoadSlotAnimations()
		{
			// Loading starts only for a winning spin. The flags are set before queuing, so the
			// next Update already waits for the loader.
			if (payLines.WinCount > 0)
			{
				animationLoaded = false;
				animationLoading = true;
				manager.InGameLoading = true;
				ThreadPool.QueueUserWorkItem(ThreadLoadContent);
			}
		}

		/// <summary>
		/// Lädt den Content der benötigten Animation in einem Thread
		/// </summary>
		/// <param name="stateInfo">Ereignis-Source</param>
		protected void ThreadLoadContent(Object stateInfo)
		{
			// Runs on a thread-pool thread. The five-of-a-kind animation is loaded only when some
			// win has more than four symbols, and the alert animation only for a win alert. The
			// flags are cleared last to tell Update the content is ready.
			aniPlayer.AddFromPayLines(payLines, this);
			aniPlayer.StartLoading();

			winLines.StartLoading();
			if (payLines.MaxWinCount > 4)
			{
				fiveofakind.StartLoading();
			}

			if (payLines.WinAlert)
			{
				winalertAnimation.StartLoading();
			}
            
			animationLoaded = true;
			animationLoading = false;
			manager.InGameLoading = false;		
		}

		/// <summary>
		/// Startet den Spin der Animation für Symbole, die gewonnen haben
		/// </summary>
		public void StartSlotAnimationByMap()
		{
			// Any nonzero cell in the map belongs to a win, and a value above 1 is passed to
			// Animate as its last flag. A wild also gets a text overlay. A Scatter1 symbol also
			// animates the cell below as Scatter2 when that row exists.
			int[,] map = new int[SlotMatrix.ReelCount, SlotMatrix.RowCount];
			payLines.ToAnimationMap(ref map);
			bool winAlert = PayLines.WinAlert;

			for (int slotIndex = map.GetLowerBound(0); slotIndex <= map.GetUpperBound(0); slotIndex++)
			{
				for (int symbolIndex = map.GetLowerBound(1); symbolIndex <= map.GetUpperBound(1); symbolIndex++)
				{
					if (map[slotIndex, symbolIndex] != 0)
					{
						SlotAnimationType type = AnimationHelper.WinPatternToType(stopValues.GetValues(slotIndex, symbolIndex), false);
						if (type != SlotAnimationType.None)
						{
							//Symbolanimation und Overlay absetzen
							slotAnimations.Animate(slotIndex, symbolIndex, type, false, map[slotIndex, symbolIndex] > 1);
							slotLines[slotIndex].SetAnimation(symbolIndex, true);

							if (type == SlotAnimationType.Wild)
							{
								slotAnimations.Animate(slotIndex, symbolIndex, SlotAnimationType.WildText, true, false);
							}

							if (type == SlotAnimationType.Scatter1 && symbolIndex + 1 < SlotMatrix.RowCount)
							{
								slotAnimations.Animate(slotIndex, symbolIndex + 1, SlotAnimationType.Scatter2, false, false);
								slotLines[slotIndex].SetAnimation(symbolIndex + 1, true);
							}
						}
					}
				}
			}
			slotAnimations.Enabled = true;

			// The alert animation runs only for a win alert, and five-of-a-kind only if a win also
			// has more than four symbols.
			if (winAlert)
			{
				winalertAnimation.Start();
				if (payLines.MaxWinCount > 4)
				{
					fiveofakind.Start();
				}
			}
		}

		/// <summary>
		/// Schaltet die Lightmap der Symbol entsprechend der Gewinntabelle an oder aus
		/// </summary>
		public void SwitchLightByMap()
		{
			// Lights exactly the cells in the overall win map and darkens every other cell.
			int[,] map = new int[SlotMatrix.ReelCount, SlotMatrix.RowCount];
			payLines.ToAnimationMap(ref map);

			for (int slotIndex = map.GetLowerBound(0); slotIndex <= map.GetUpperBound(0); slotIndex++)
			{
				for (int symbolIndex = map.GetLowerBound(1); symbolIndex <= map.GetUpperBound(1); symbolIndex++)
				{
					slotLines[slotIndex].SwitchLight(symbolIndex, map[slotIndex, symbolIndex] != 0);
				}
			}
		}

		/// <summary>
		/// Schaltet die Lightmap entsprechend der angegebenen Paylinie an oder aus
		/// </summary>
		/// <param name="line"></param>
		public void SwitchLightByLine(PayLine line)
		{
			// Same as SwitchLightByMap, but only the cells of the given pay line stay lit.
			int[,] map = new int[SlotMatrix.ReelCount, SlotMatrix.RowCount];
			line.ToAnimationMap(ref map, true);

			for (int slotIndex = map.GetLowerBound(0); slotIndex <= map.GetUpperBound(0); slotIndex++)
			{
				for (int symbolIndex = map.GetLowerBound(1); symbolIndex <= map.GetUpperBound(1); symbolIndex++)
				{
					slotLines[slotIndex].SwitchLight(symbolIndex, map[slotIndex, symbolIndex] != 0);
				}
			}
		}

		/// <summary>
		/// Stoppt die WinLine-Animation
		/// </summary>
		public void StopWinLineAnimation()
		{
			winLines.StopAnimation();
		}	

		/// <summary>
		/// Startet die Ausgabe des Gewinns
		/// </summary>
		public void StartWinning()
		{
			// Like the Finished branch in Update, but without the win-line animation or the alert
			// handling.
			if (payLines.WinCount != 0)
			{
				DoWin();
				StartSlotAnimationByMap();
				slotState = SlotMachineState.Animation;
			}
			else
			{
				DoOnWinLinesAnimationFinished(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Stoppt die Symbol-Spezifische Gewinn-Animation
		/// </summary>
		public void StopSlotAnimation()
		{
			// Every cell stops animating and is lit again, then the animation content is unloaded
			// and OnStopAnimation is raised.
			foreach (SlotLine line in slotLines)
			{
				for (int i = 0; i < SlotMatrix.RowCount; i++)
				{
					line.SetAnimation(i, false);
					line.SwitchLight(i, true);
				}
			}

			slotAnimations.Enabled = false;
			slotAnimations.Reset();
            
			aniPlayer.UnloadAnimations();

			winalertAnimation.UnLoadContent();
			winLines.UnLoadContent();

			winalertAnimation.Stop();
			fiveofakind.Stop();
			fiveofakind.UnLoadContent();
			if(OnStopAnimation != null)
				OnStopAnimation(this, EventArgs.Empty);
		}

		/// <summary>
		/// Schaltet die Lichter der 3 oberen Reihen des Slots aus oder an
		/// </summary>
		/// <param name="value">Flag ob an oder aus</param>
		public void SwitchLight(bool value)
		{
			foreach (SlotLine line in slotLines)
			{
				// Covers only rows 0 to 2 of each reel.
				for (int i = 0; i < 3; i++)
				{
					line.SwitchLight(i, value);
				}
			}
		}

		/// <summary>
		/// Stoppt den WinAnimation-Spin
		/// </summary>
		public void StopWinAnimation()
		{
			StopSlotAnimation();
			winLines.StopAnimation();
		}

		/// <summary>
		/// Bricht die Gewinn-Animationen ab
		/// </summary>
		public void AbortWinAnimation()
		{
			// Ignored while the machine waits in Finished.
			if (slotState != SlotMachineState.Finished)
			{
				winLines.AbortAnimation();
			}
		}

		/// <summary>
		/// Wechselt zwischen den Feature- oder Nichtfeature-Reels
		/// </summary>
		/// <param name="feature">Flag ob Feature</param>
		public void SwitchFeatureReels(bool feature)
		{
			// For the feature, the PAR sheet writes new feature values into stopValues; otherwise
			// the saved base-game result is copied back. The reels are then rebuilt from
			// stopValues.
			if (feature)
			{
				parSheet.Generate(stopValues, true);
			}
			else
			{
				oldStopValues.CopyTo(stopValues);
			}
			
			foreach (SlotLine line in slotLines)
			{
				line.Restore(stopValues);
			}
		}

		/// <summary>
		/// Startet den Shake-Effekt
		/// </summary>
		public void StartShake()
		{
			shaking = true;
		}

		/// <summary>
		/// Beendet den Shake-Effekt
		/// </summary>
		public void StopShake()
		{
			shaking = false;
			shake = Vector2.Zero;
		}

		/// <summary>
		/// Flag, ob die Position die Grenzen schneidet
		/// </summary>
		/// <param name="position">Zu testende Position</param>
		/// <param name="bounds">Zu überprüfendes Rechteck</param>
		/// <returns>Flag ob Schnitt</returns>
		protected bool IntersectWith(Vector2 position, Rectangle bounds)
		{
			// Tests a 4×4 box starting one pixel left of and above the position.
			Rectangle rect = new Rectangle(
					(int)position.X - 1,
					(int)position.Y - 1,
					4, 4);
			return bounds.Intersects(rect);
		}

		#endregion

		#region HandleInput

		/// <summary>
		/// Bearbeitet die Eingabe in den Reels
		/// </summary>
		/// <param name="touchState">Touchdaten</param>
		/// <param name="gestures">Liste gesammelter Gesten</param>
		protected void HandleReelInput(TouchCollection touchState, List<GestureSample> gestures)
		{
		}

		#endregion

		#region Load/Unload

		public void LoadFeatureContent(ContentManager content)
		{
		}

		public void ReleaseFeatureContent()
		{
		}

		#endregion

		#region Utilities

		protected void PlaySoundReelRun()
		{
			// Each base-game spin moves to the next of four loops: the first spin plays reelrun1,
			// the fifth reelrun4 and the sixth reelrun1 again. Feature spins play none.
			if (!Feature)
			{
				if (reelrunAsset == "")
				{
					reelrunAsset = "reelrun1";
				}
				else if (reelrunAsset == "reelrun1")
				{
					reelrunAsset = "reelrun2";
				}
				else if (reelrunAsset == "reelrun2")
				{
					reelrunAsset = "reelrun3";
				}
				else if (reelrunAsset == "reelrun3")
				{
					reelrunAsset = "reelrun4";
				}
				else if (reelrunAsset == "reelrun4")
				{
					reelrunAsset = "reelrun1";
				}
				manager.SoundManager.PlayMusic(reelrunAsset, true);
			}
		}

		internal void StopReelRunSound(bool scatter)
		{
			if (reelrunAsset != "")
			{
				manager.SoundManager.StopMusic(reelrunAsset);
			}
		}
		#endregion

		#region Events

		/// <summary>
		/// Ereignis auf  jeden einzelnen ausgewerteten Gewinn
		/// </summary>
		public event EventHandler<WinLineEventArgs> OnLineWin;
		/// <summary>
		/// Ereignis beim Beenden der Slots
		/// </summary>
		public event EventHandler OnFinished;
		/// <summary>
		/// Ereignis bei der ersten Gewinn-Meldung
		/// </summary>
		public event EventHandler OnWin;
		/// <summary>
		/// Ereignis beim Start der Gewinn-Ausgabe
		/// </summary>
		public event EventHandler OnStartWinning;
		/// <summary>
		/// Ereignis nachdem die Gewinnausgabe beendet wurde
		/// </summary>
		public event EventHandler AfterWin;
		/// <summary>
		/// Ereignis bei starkem Gewinn
		/// </summary>
		public event EventHandler OnWinAlert;
		/// <summary>
		/// Ereignis: Gewinnanimationen gestoppt.
		/// </summary>
		public event EventHandler OnStopAnimation;

		/// <summary>
		/// Löst das DoLineWin Ereignis aus
		/// </summary>
		/// <param name="args">Zusätzliche Informationen</param>
		protected void DoLineWin(WinLineEventArgs args)
		{
			if (OnLineWin != null)
				OnLineWin(this, args);
		}

		/// <summary>
		/// Führt die Shakeberechnung durch
		/// </summary>
		protected void UpdateShake()
		{
			// x comes from CasinoRNG.GetNumber(-5, 5) and y from GetNumber(-4, 4); Draw and other
			// widgets read it through ShakeValue.
			shake = new Vector2(CasinoRNG.GetNumber(-5, 5), CasinoRNG.GetNumber(-4, 4));
		}

		/// <summary>
		/// Löst das OnWinAlert Ereignis aus
		/// </summary>
		protected void DoWinAlert()
		{
			if (OnWinAlert != null)
				OnWinAlert(this, EventArgs.Empty);
		}

		/// <summary>
		/// Passes each line win reported by winLines on as OnLineWin.
		/// </summary>
		protected void DoOnWinLineAnimation(object sender, WinLineEventArgs args)
		{
			DoLineWin(args);
		}

		/// <summary>
		/// Only this handler sets Ready, after a finished win display or a losing spin. In the
		/// feature, it resumes the music loop that a win alert paused.
		/// </summary>
		protected void DoOnWinLinesAnimationFinished(object sender, EventArgs args)
		{
			if (OnFinished != null)
				OnFinished(this, EventArgs.Empty);

			if (Feature)
			{
				manager.SoundManager.ResumeMusicLoop();
			}
			slotState = SlotMachineState.Ready;
		}

		/// <summary>
		/// Raised each time winLines starts another loop of its animation.
		/// </summary>
		protected void DoOnWinLinesAnimationLoopStart(object sender, EventArgs args)
		{
			if (AfterWin != null)
				AfterWin(this, EventArgs.Empty);
		}

		protected void DoWin()
		{
			if (OnWin != null)
				OnWin(this, EventArgs.Empty);
		}

		protected void DoOnStartWinning()
		{
			if (OnStartWinning != null)
				OnStartWinning(this, EventArgs.Empty);
		}

		protected void DoOnSlotStop(object sender, EventArgs args)
		{
		}

		#endregion

		#region RenderState Objects

		protected void InitRenderStateObjects()
		{
			// The mask state always passes and writes 1 into every pixel it covers.
			stencilMask = new DepthStencilState();
			stencilMask.StencilEnable = true;
			stencilMask.StencilFunction = CompareFunction.Always;
			stencilMask.StencilPass = StencilOperation.Replace;
			stencilMask.ReferenceStencil = 1;

			// The texture state draws only where the stencil equals 1 and leaves the buffer
			// unchanged.
			stencilTexture = new DepthStencilState();
			stencilTexture.StencilEnable = true;
			stencilTexture.StencilPass = StencilOperation.Keep;
			stencilTexture.StencilFunction = CompareFunction.Equal;
			stencilTexture.ReferenceStencil = 1;
		}

		protected void ReleaseRenderStateObjects()
		{
			// Disposes each state once and clears the fields; LoadContent must run again before
			// the next Draw.
			if (stencilMask != null && !stencilMask.IsDisposed)
				stencilMask.Dispose();
			stencilMask = null;
			if (stencilTexture != null && !stencilTexture.IsDisposed)
				stencilTexture.Dispose();
			stencilTexture = null;
		}
		#endregion

	}
}
