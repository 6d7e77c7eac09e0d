/*
 * Shows the wins in payLines one at a time for LineTime milliseconds each, lighting each line on
 * the slot machine and drawing its path and winning cells over the reel positions in slotLines.
 * PlayAnimation shows the first win and Update moves on as time runs out. After the last win it
 * wraps to the first and sets looped, and from then on Show no longer raises OnWinLineAnimation.
 * StopAnimation hides the widget and raises OnAnimationFinished. Draw draws nothing until
 * StartLoading and UpdateWinLines have run.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LionOfNemea.Core.Interfaces;
using LionOfNemea.Core.SpriteBatchExt;
using LionOfNemea.Core.Widgets;
using LionOfNemea.Logic.Lion;
using LionOfNemea.Objects.Lion;

namespace LionOfNemea.Reels.Lion
{
    /// <summary>
    /// A win and what it pays, as WinLines reports it.
    /// </summary>
    public class WinLineEventArgs : EventArgs
    {
        public PayLine Line;

        public int Pays
        {
            get { return Line.Pays; }
        }

        public WinLineEventArgs(PayLine line)
        {
            Line = line;
        }
    }

    /// <summary>
    /// Shows the wins of a game one after the other over the reels. Each win is reported once, with
    /// OnWinLineAnimation, in the first round; then OnAnimationStartLoop, and the wins are shown again
    /// until the animation is stopped or aborted, which ends with OnAnimationFinished.
    /// </summary>
    public class WinLines : Widget
    {
        #region Fields

        /// <summary>
        /// Milliseconds each win stays on screen before Update moves to the next.
        /// </summary>
        public const double LineTime = 1000;

        private PayLines payLines;
        private List<SlotLine> slotLines;
        private readonly Slotmachine slotmachine;
        private Texture2D textureBlank;
        /// <summary>
        /// Index into payLines.Lines of the win shown; -1 means none, and Draw then returns early.
        /// </summary>
        private int current = -1;
        /// <summary>
        /// Countdown in milliseconds, reset to LineTime by Show and reduced by each frame's elapsed
        /// time.
        /// </summary>
        private double time;
        private bool playing;
        /// <summary>
        /// Set once the first pass has wrapped or been aborted; it stops further OnWinLineAnimation
        /// reports.
        /// </summary>
        private bool looped;

        /// <summary>
        /// Selects the line and frame color: light sky blue when set, gold otherwise.
        /// </summary>
        public bool Feature;

        #endregion

        #region Events

        public event EventHandler<WinLineEventArgs> OnWinLineAnimation;
        public event EventHandler OnAnimationStartLoop;
        public event EventHandler OnAnimationFinished;

        #endregion

        #region Methods

        public WinLines(IWidgetManager manager, IWidget parent, PayLines payLines, SlotAnimations slotAnimations, Slotmachine slotmachine)
            : base(manager, parent)
        {
            this.payLines = payLines;
            this.slotmachine = slotmachine;
        }

        public void UpdateWinLines(PayLines payLines, List<SlotLine> lines)
        {
            this.payLines = payLines;
            slotLines = lines;
        }

        public void StartLoading()
        {
            textureBlank = manager.ContentByName("winanimation").Load<Texture2D>("Core/Textures/blank");
        }

        public override void UnLoadContent()
        {
            textureBlank = null;
            base.UnLoadContent();
        }

        public void PlayAnimation()
        {
            // With no wins this returns without changing state or raising any event, so
            // OnAnimationFinished does not follow.
            if (payLines.WinCount == 0)
                return;
            playing = true;
            looped = false;
            Visible = true;
            Show(0);
        }

        public void PlayWinLineSound()
        {
            // Picks the sound from the win-to-stake ratio: with Einsatz 10, a Gewinn of 50 plays
            // winsmall and 49 plays wintiny.
            manager.SoundManager.PlayMusic(payLines.Gewinn >= 5 * payLines.Einsatz ? "winsmall" : "wintiny", false);
        }

        public void StopAnimation()
        {
            if (!playing)
                return;
            // State is cleared before the event is raised, so a handler already sees the animation
            // as stopped.
            playing = false;
            current = -1;
            Visible = false;
            if (OnAnimationFinished != null)
                OnAnimationFinished(this, EventArgs.Empty);
        }

        /// <summary>
        /// Reports the wins not yet shown, then stops.
        /// </summary>
        public void AbortAnimation()
        {
            if (!playing)
                return;
            // In the first pass, reports the wins after current so each is still reported once:
            // with 4 wins and current 1, wins 2 and 3 are reported.
            if (!looped)
                for (int i = current + 1; i < payLines.Lines.Count; i++)
                    DoWinLineAnimation(payLines.Lines[i]);
            looped = true;
            StopAnimation();
        }

        public override void Update(GameTime gameTime)
        {
            if (playing)
            {
                time -= gameTime.ElapsedGameTime.TotalMilliseconds;
                if (time <= 0)
                {
                    int next = current + 1;
                    // After the last win, wrap to the first; OnAnimationStartLoop is raised only
                    // at the first wrap.
                    if (next >= payLines.Lines.Count)
                    {
                        next = 0;
                        if (!looped)
                        {
                            looped = true;
                            if (OnAnimationStartLoop != null)
                                OnAnimationStartLoop(this, EventArgs.Empty);
                        }
                    }
                    // playing is checked again because an OnAnimationStartLoop handler may have
                    // stopped or aborted the animation.
                    if (playing)
                        Show(next);
                }
            }
            base.Update(gameTime);
        }

        /// <summary>
        /// Draws the shown win: its line through the reels and a frame on each winning cell.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch)
        {
            if (!playing || current < 0 || textureBlank == null || slotLines == null)
                return;
            PayLine line = payLines.Lines[current];
            Color color = (Feature ? Color.LightSkyBlue : Color.Gold) * (FadeColor.A / 255f);
            SpriteBatchExtension.Begin(spriteBatch);
            try
            {
                // Draws one segment between the row centers of each pair of neighbouring reels; a
                // 1x1 source pixel is rotated to the segment angle and scaled to its length and 6
                // pixels of thickness, with origin (0, 0.5) centering the thickness on the path.
                for (int reel = 0; line.Rows != null && reel + 1 < line.Rows.Length; reel++)
                {
                    Vector2 start = Center(reel, line.Rows[reel]), end = Center(reel + 1, line.Rows[reel + 1]);
                    Vector2 delta = end - start;
                    spriteBatch.Draw(textureBlank, start, new Rectangle(0, 0, 1, 1), color, (float)Math.Atan2(delta.Y, delta.X),
                        new Vector2(0, 0.5f), new Vector2(delta.Length(), 6), SpriteEffects.None, 0);
                }
                // Frames each cell marked in line.Cells, using the reel's screen position from
                // slotLines and ReelInfo cell sizes.
                for (int reel = 0; reel < SlotMatrix.ReelCount; reel++)
                    for (int row = 0; row < SlotMatrix.RowCount; row++)
                        if (line.Cells[reel, row])
                            DrawFrame(spriteBatch, new Rectangle(slotLines[reel].X, slotLines[reel].Y + row * ReelInfo.Height, ReelInfo.Width, ReelInfo.Height), color);
            }
            finally
            {
                spriteBatch.End();
            }
        }

        private Vector2 Center(int reel, int row)
        {
            // Center of a cell: the reel's X plus half a cell width, and the reel's Y plus row
            // heights plus half a cell height.
            return new Vector2(slotLines[reel].X + ReelInfo.Width / 2, slotLines[reel].Y + row * ReelInfo.Height + ReelInfo.Height / 2);
        }

        private void DrawFrame(SpriteBatch spriteBatch, Rectangle rect, Color color)
        {
            // Four 4-pixel strips drawn inside rect: top, bottom, left and right.
            spriteBatch.Draw(textureBlank, new Rectangle(rect.X, rect.Y, rect.Width, 4), color);
            spriteBatch.Draw(textureBlank, new Rectangle(rect.X, rect.Bottom - 4, rect.Width, 4), color);
            spriteBatch.Draw(textureBlank, new Rectangle(rect.X, rect.Y, 4, rect.Height), color);
            spriteBatch.Draw(textureBlank, new Rectangle(rect.Right - 4, rect.Y, 4, rect.Height), color);
        }

        private void Show(int index)
        {
            current = index;
            time = LineTime;
            slotmachine.SwitchLightByLine(payLines.Lines[index]);
            // Only the first pass reports wins; later passes only light and draw them.
            if (!looped)
                DoWinLineAnimation(payLines.Lines[index]);
        }

        private void DoWinLineAnimation(PayLine line)
        {
            if (OnWinLineAnimation != null)
                OnWinLineAnimation(this, new WinLineEventArgs(line));
        }

        #endregion
    }
}
