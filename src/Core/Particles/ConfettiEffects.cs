/*
 * Keeps Count falling confetti leaves alive on screen between StartRandom and Stop. StartRandom
 * seeds the leaves with staggered start delays, and each Update replaces every finished leaf with
 * a fresh one that starts at once, so the number of leaves stays constant. All leaves share the
 * two textures loaded in LoadContent; until these are loaded, StartRandom does nothing.
 */
namespace LionOfNemea.Core.Particles
{
    using System;
    using System.Collections.Generic;
    using Interfaces;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using RNG;
    using Widgets;

    /// <summary>
    /// Confetti over the screen: leaves that fall from the top, a new one for each that is gone, until Stop.
    /// </summary>
    public class ConfettiEffects : Widget
    {
        private const int Count = 40;
        private readonly List<ParticleLeaf> items = new List<ParticleLeaf>();
        private Texture2D texture;
        private Texture2D textureAdditive;
        private bool enabled;

        public ConfettiEffects(IWidgetManager manager, IWidget parent)
            : base(manager, parent)
        {
        }

        public void StartRandom()
        {
            if (texture == null)
                return;
            items.Clear();
            for (int i = 0; i < Count; i++)
                AddLeaf(TimeSpan.FromMilliseconds(CasinoRNG.GetNumberRange(0, 1500)));
            enabled = true;
        }

        public void Stop()
        {
            enabled = false;
            items.Clear();
        }

        public override void LoadContent(ContentManager content)
        {
            texture = content.Load<Texture2D>("Core/Textures/particleshpere");
            textureAdditive = content.Load<Texture2D>("Core/Textures/particlestar");
            base.LoadContent(content);
        }

        public override void UnLoadContent()
        {
            // Stopping first drops the leaves that still refer to the textures being released.
            Stop();
            texture = textureAdditive = null;
            base.UnLoadContent();
        }

        public override void Update(GameTime gameTime)
        {
            if (enabled)
            {
                for (int i = 0; i < items.Count; i++)
                {
                    items[i].Update(gameTime);
                    if (!items[i].Enabled)
                    {
                        // The i-- keeps the loop on the element that moved into slot i. The
                        // replacement is appended at the end and is updated in this same pass.
                        items.RemoveAt(i--);
                        AddLeaf(TimeSpan.Zero);
                    }
                }
            }
            base.Update(gameTime);
        }

        public override void Draw(SpriteBatch batch)
        {
            if (enabled)
                foreach (var leaf in items)
                    leaf.Draw(batch, transitionPosition);
        }

        private void AddLeaf(TimeSpan delay)
        {
            var leaf = new ParticleLeaf();
            leaf.Texture = texture;
            leaf.TextureAdditive = textureAdditive;
            // The x position runs from 0 to the screen width minus one, and y from -60 to -1, just
            // above the top edge.
            leaf.Position = new Vector2(CasinoRNG.GetNumberRange(0, manager.ScreenRect.Width), CasinoRNG.GetNumberRange(-60, 0));
            leaf.StartAt(delay);
            items.Add(leaf);
        }
    }
}
