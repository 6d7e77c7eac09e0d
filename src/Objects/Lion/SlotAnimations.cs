/*
 * Draws win animations on reel cells. Animate records a cell, and Reset clears all recorded cells.
 * Every draw asks the AnimationPlayer for each cell's animation, so cells of the same type share
 * one animation and its frame. Draw handles non-overlay cells inside the caller's batch. The
 * overlay widget registers itself here on construction and draws the overlay cells in a batch of
 * its own. Enabled gates both paths and switches the recorded cells' animations on or off.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LionOfNemea.Core.Interfaces;
using LionOfNemea.Core.SpriteBatchExt;
using LionOfNemea.Core.Widgets;
using LionOfNemea.Reels.Lion;

namespace LionOfNemea.Objects.Lion
{
    /// <summary>
    /// The win animations on the cells of the reels. Those on the overlay (the Wild's text) are drawn
    /// above the win lines by the SlotAnimationsOverlay; a cell that wins more than once is drawn larger.
    /// </summary>
    public class SlotAnimations : Widget
    {
        private class Cell
        {
            public int Reel, Row;
            public SlotAnimationType Type;
            public bool Overlay, Large;
        }

        /// <summary>
        /// May hold several cells of one type, and also the same cell more than once.
        /// </summary>
        private readonly List<Cell> cells = new List<Cell>();
        private readonly AnimationPlayer player;
        private readonly List<SlotLine> slotLines;
        private readonly Slotmachine slotmachine;
        private bool enabled;

        internal SlotAnimationsOverlay Overlay;

        public bool Enabled
        {
            get { return enabled; }
            // Only the animations of cells recorded at this moment are switched; cells added later
            // keep their animation's current state.
            set
            {
                enabled = value;
                foreach (var cell in cells)
                {
                    var animation = player.Get(cell.Type);
                    if (animation != null)
                        animation.Enabled = value;
                }
            }
        }

        public SlotAnimations(IWidgetManager manager, IWidget parent, AnimationPlayer player, List<SlotLine> slotLines, Slotmachine slotmachine)
            : base(manager, parent)
        {
            this.player = player;
            this.slotLines = slotLines;
            this.slotmachine = slotmachine;
        }

        public void Animate(int reel, int row, SlotAnimationType type, bool overlay, bool large)
        {
            cells.Add(new Cell { Reel = reel, Row = row, Type = type, Overlay = overlay, Large = large });
        }

        public void Reset()
        {
            // Enabled and the animations' own state are left as they are.
            cells.Clear();
        }

        /// <summary>
        /// Draws the animations under the overlay; called inside the Slotmachine's masked batch.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch)
        {
            DrawCells(spriteBatch, false);
        }

        public void DrawOverlay(SpriteBatch spriteBatch)
        {
            if (Overlay != null && Overlay.Visible)
                Overlay.Draw(spriteBatch);
        }

        internal void DrawCells(SpriteBatch spriteBatch, bool overlay)
        {
            // While disabled, neither layer draws, because the overlay also goes through here.
            if (!enabled)
                return;
            foreach (var cell in cells)
            {
                var animation = player.Get(cell.Type);
                // Skips cells of the other layer, unknown types and animations not yet loaded.
                if (cell.Overlay != overlay || animation == null || !animation.IsLoaded)
                    continue;
                // The scale is set on the shared animation just before each cell is drawn, so each
                // cell gets its own size.
                animation.Scale = cell.Large ? 1.1f : 1f;
                // Example: row 2 on reel 1 is drawn at slotLines[1].Y + 2 * ReelInfo.Height, moved
                // by the machine's shake.
                var position = new Vector2(slotLines[cell.Reel].X, slotLines[cell.Reel].Y + cell.Row * ReelInfo.Height) + slotmachine.ShakeValue;
                // false: the animation draws into the batch already begun.
                animation.Draw(spriteBatch, position, false);
            }
        }
    }

    /// <summary>
    /// The layer of the win animations above the win lines; SlotAnimations.DrawOverlay draws it.
    /// </summary>
    public class SlotAnimationsOverlay : Widget
    {
        private readonly SlotAnimations slotAnimations;

        public SlotAnimationsOverlay(IWidgetManager manager, IWidget parent, SlotAnimations slotAnimations)
            : base(manager, parent)
        {
            this.slotAnimations = slotAnimations;
            // Registering here is what lets DrawOverlay find this layer.
            slotAnimations.Overlay = this;
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // Opens its own batch and draws only the overlay cells.
            SpriteBatchExtension.Begin(spriteBatch);
            try
            {
                slotAnimations.DrawCells(spriteBatch, true);
            }
            finally
            {
                spriteBatch.End();
            }
        }
    }
}
