/*
 * One reel drawn as a column of symbols over an offset in pixels. Spin fills target from the
 * matrix and lets Update scroll the strip until timeLeft runs out. Nudge slides the reel one
 * symbol height down after a wait. Both paths end in Land, which copies target into the visible
 * rows and raises OnStop, so the reel always rests on target whatever strip position the scrolling
 * reached. Restore sets the same rest state without an event.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using LionOfNemea.Core.Interfaces;
using LionOfNemea.Core.RNG;
using LionOfNemea.Core.SpriteBatchExt;
using LionOfNemea.Core.Widgets;
using LionOfNemea.Logic.Lion;

namespace LionOfNemea.Reels.Lion
{
    /// <summary>
    /// One reel of the Slotmachine: it spins through its strip for a time set by its delay, lands on
    /// the column of the stop matrix and raises OnStop; a nudge moves it one step down instead.
    /// </summary>
    public class SlotLine : Widget
    {
        #region Fields

        public const int SpinTime = 700;
        public const int DelayTime = 150;
        public const int NudgeTime = 300;
        private const float Speed = 3f;

        private readonly Slotmachine slotmachine;
        private readonly int index;
        /// <summary>
        /// Index 0 holds the symbol above the visible rows, drawn only while moving; indices 1 and
        /// up are the visible rows.
        /// </summary>
        private readonly SlotSymbol[] symbols = new SlotSymbol[ReelInfo.ReelCount + 1];
        /// <summary>
        /// The column the reel will rest on, one entry per row.
        /// </summary>
        private readonly SlotSymbol[] target = new SlotSymbol[ReelInfo.ReelCount];
        private readonly bool[] animated = new bool[ReelInfo.ReelCount];
        private readonly bool[] lights = { true, true, true, true };
        private Texture2D textureBlank;
        private float offset;
        private double timeLeft;
        private double waitLeft;
        private bool spinning;
        private bool nudging;
        private bool reelRun;
        private bool stopped = true;
        private int stripPosition;

        public int X;
        public int Y;

        #endregion

        #region Properties

        public bool Stopped
        {
            get { return stopped; }
        }

        /// <summary>
        /// Whether the column the reel lands on shows a scatter.
        /// </summary>
        public bool HasScatter
        {
            get
            {
                // A Scatter1 counts in any row and a Scatter2 only in the top row, the same rule
                // as SlotMatrix.IsScatter.
                return Array.IndexOf(target, SlotSymbol.Scatter1) >= 0 || target[0] == SlotSymbol.Scatter2;
            }
        }

        public event EventHandler OnStop;

        #endregion

        #region Methods

        public SlotLine(IWidgetManager manager, Slotmachine slotmachine, int index)
            : base(manager, slotmachine)
        {
            this.slotmachine = slotmachine;
            this.index = index;
        }

        public override void Initialize()
        {
            // A random start so the reels differ before the first spin; target and the visible
            // rows both come from this position.
            stripPosition = CasinoRNG.GetNumberRange(0, Strip.Length);
            for (int row = 0; row < target.Length; row++)
                target[row] = symbols[row + 1] = Strip[(stripPosition + row) % Strip.Length];
            base.Initialize();
        }

        public override void LoadContent(ContentManager content)
        {
            textureBlank = content.Load<Texture2D>("Core/Textures/blank");
            base.LoadContent(content);
        }

        /// <summary>
        /// Spins the reel; it lands on the matrix's column after the spin time and delay steps.
        /// </summary>
        public void Spin(SlotMatrix matrix, int delay)
        {
            for (int row = 0; row < target.Length; row++)
                target[row] = matrix.GetValues(index, row);
            // Each delay step adds 150 ms, e.g. delay 2 gives 700 + 300 = 1000 ms of spin.
            timeLeft = SpinTime + delay * DelayTime;
            // The gold frame shows only outside the feature and when the delay exceeds index + 3,
            // e.g. reel 1 with delay 5.
            reelRun = !slotmachine.Feature && delay > index + 3;
            spinning = true;
            stopped = false;
        }

        /// <summary>
        /// Lands the spinning reel at once.
        /// </summary>
        public void Stop()
        {
            // Update sees timeLeft at 0 on its next call and lands the reel there, with the stop
            // sound.
            if (spinning)
                timeLeft = 0;
        }

        /// <summary>
        /// After delay milliseconds moves the reel one step down so that s0 and s1 show in its top rows.
        /// </summary>
        public void Nudge(int s0, int s1, int delay)
        {
            // Rows 2 and up take the symbol from one row higher (symbols[row] is visible row row -
            // 1), so the column moves down by one.
            for (int row = ReelInfo.ReelCount - 1; row > 1; row--)
                target[row] = symbols[row];
            target[0] = (SlotSymbol)s0;
            target[1] = (SlotSymbol)s1;
            // The slot above the reel shows s0 while it slides into view.
            symbols[0] = target[0];
            waitLeft = delay;
            timeLeft = NudgeTime;
            offset = 0;
            nudging = true;
            stopped = false;
        }

        /// <summary>
        /// Shows the matrix's column at once.
        /// </summary>
        public void Restore(SlotMatrix matrix)
        {
            // OnStop is not raised here.
            spinning = nudging = reelRun = false;
            stopped = true;
            offset = 0;
            for (int row = 0; row < target.Length; row++)
                target[row] = symbols[row + 1] = matrix.GetValues(index, row);
        }

        public void SetAnimation(int row, bool value)
        {
            animated[row] = value;
        }

        public void SwitchLight(int row, bool value)
        {
            lights[row] = value;
        }

        public override void Update(GameTime gameTime)
        {
            double elapsed = gameTime.ElapsedGameTime.TotalMilliseconds;
            if (nudging)
            {
                // The slide starts only once the wait has run out.
                if (waitLeft > 0)
                {
                    waitLeft -= elapsed;
                }
                else
                {
                    timeLeft -= elapsed;
                    // Offset grows linearly from 0 to one symbol height, e.g. 150 ms left of 300
                    // gives half a height.
                    offset = ReelInfo.Height * MathHelper.Clamp((float)(1 - timeLeft / NudgeTime), 0f, 1f);
                    if (timeLeft <= 0)
                        Land();
                }
            }
            else if (spinning)
            {
                timeLeft -= elapsed;
                // 3 pixels per millisecond.
                offset += Speed * (float)elapsed;
                // Each full symbol height scrolled shifts the symbols down one slot and takes the
                // next symbol from one step back on the strip, wrapping at 0.
                while (offset >= ReelInfo.Height)
                {
                    offset -= ReelInfo.Height;
                    // Array.Copy handles the overlapping ranges as if through a temporary copy, so
                    // each symbol moves down one slot intact.
                    Array.Copy(symbols, 0, symbols, 1, ReelInfo.ReelCount);
                    stripPosition = (stripPosition + Strip.Length - 1) % Strip.Length;
                    symbols[0] = Strip[stripPosition];
                }
                if (timeLeft <= 0)
                {
                    manager.SoundManager.PlaySoundNew("reelstop");
                    Land();
                }
            }
            base.Update(gameTime);
        }

        /// <summary>
        /// Draws the symbols; called inside the Slotmachine's masked batch.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch)
        {
            // At rest the slot above the reel is not drawn.
            int first = (spinning || nudging) ? 0 : 1;
            for (int i = first; i < symbols.Length; i++)
            {
                int row = i - 1;
                // At rest, animated rows are skipped so that only their win animation shows there.
                if (row >= 0 && !spinning && !nudging && animated[row])
                    continue;
                var position = new Vector2(X, Y + row * ReelInfo.Height + offset) + slotmachine.ShakeValue;
                // Rows whose light is off are drawn grey, with the fade alpha kept; while spinning
                // every row is lit.
                Color color = (row < 0 || lights[row] || spinning) ? FadeColor : new Color(90, 90, 90) * (FadeColor.A / 255f);
                spriteBatch.Draw(slotmachine.SymbolsTexture, position, slotmachine.SymbolsRect((int)symbols[i]), color);
            }
        }

        /// <summary>
        /// Frames a reel that runs longer for the scatters.
        /// </summary>
        public void DrawReelRun(SpriteBatch spriteBatch)
        {
            if (!spinning || !reelRun || textureBlank == null)
                return;
            // Alpha pulses between 0.5 and 1 as timeLeft runs down.
            Color color = Color.Gold * (0.5f + 0.5f * (float)Math.Abs(Math.Sin(timeLeft / 150)));
            int height = ReelInfo.Height * ReelInfo.ReelCount;
            SpriteBatchExtension.Begin(spriteBatch);
            // The finally ends the batch even if a draw throws.
            try
            {
                spriteBatch.Draw(textureBlank, new Rectangle(X - 4, Y, 4, height), color);
                spriteBatch.Draw(textureBlank, new Rectangle(X + ReelInfo.Width, Y, 4, height), color);
                spriteBatch.Draw(textureBlank, new Rectangle(X - 4, Y, ReelInfo.Width + 8, 4), color);
                spriteBatch.Draw(textureBlank, new Rectangle(X - 4, Y + height - 4, ReelInfo.Width + 8, 4), color);
            }
            finally
            {
                spriteBatch.End();
            }
        }

        private SlotSymbol[] Strip
        {
            // Follows the machine's current Feature flag, so a reel spun in a feature game scrolls
            // the feature strip.
            get { return slotmachine.PARSheet.Strip(index, slotmachine.Feature); }
        }

        private void Land()
        {
            spinning = nudging = reelRun = false;
            offset = 0;
            // Whatever the strip showed while scrolling, the visible rows become target.
            Array.Copy(target, 0, symbols, 1, target.Length);
            stopped = true;
            if (OnStop != null)
                OnStop(this, EventArgs.Empty);
        }

        #endregion
    }
}
