/*
 * Keeps a list of particles on a widget and runs them as a glitter effect. LoadContent must come
 * first, because the Add methods copy the loaded textures into each new particle. Start turns the
 * effect on only if particles exist. Each Update then advances every particle, drops finished
 * non-looping ones and, with AutoEmit, replaces each dropped particle with a random flow particle
 * in the last stored color. Draw and DrawEx open and close their own batch, and Stop, which also
 * runs after the out-transition, clears the list.
 */
using LionOfNemea.Core.SpriteBatchExt;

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

    public class GlitterEffects : Widget
    {
        /// <summary>
        /// Set by Start only when the list is non-empty; Update and both draw methods do nothing
        /// while it is false.
        /// </summary>
        private bool enabled;

        public string ParticleTextureName = "Core/Textures/particleshpere";

        private Texture2D textureParticle;

        private Texture2D textureParticle2;

        /// <summary>
        /// Color reused by AutoEmit refills. Only AddRandomFlow and AddAreaGlitter set it, so
        /// calling AddStillLoop alone leaves it at its default.
        /// </summary>
        private Color color;

        public bool AutoEmit = true;

        private List<Particle> items = new List<Particle>();

        public GlitterEffects(IWidgetManager manager, IWidget parent)
            : base(manager, parent)
        {
        }
        /// <summary>
        /// Adds a looping star at a fixed spot. It restarts itself, so Update never removes it, and
        /// the delay is waited out again before every cycle.
        /// </summary>
        public void AddStillLoop(Vector2 position, TimeSpan delay, Color color)
        {
            Particle p = new Particle();

            p.Texture = textureParticle2;

            p.BirthColor = color;
            p.DeathColor = color;
            // The scale is a random value divided by 100, about 0.2 to 1.0. It stays constant
            // because the birth and death scales are equal.
            p.BirthScale = CasinoRNG.GetNumberRange(20, 100) / 100.0f;
            p.DeathScale = p.BirthScale;

            p.Loop = true;

            p.Position = position;

            p.LifeTime = TimeSpan.FromMilliseconds(CasinoRNG.GetNumberRange(400, 800));

            p.StartAt(delay);

            items.Add(p);
        }

        /// <summary>
        /// Adds one drifting dust particle at a random screen point. It has no Speed, so it ends by
        /// its lifetime and never by the off-screen checks.
        /// </summary>
        public void AddRandomFlow(Color color)
        {
            this.color = color;

            Particle p = new Particle();

            p.Texture = textureParticle;

            p.BirthColor = color;
            p.DeathColor = p.BirthColor;
            p.BirthScale = CasinoRNG.GetNumber(5, 25) / 100.0f;
            p.DeathScale = CasinoRNG.GetNumber(5, 25) / 100.0f;
            // Particle subtracts Gravity from Y on each update, so this positive value lifts the
            // particle 1.3 units per frame.
            p.Gravity = 1.3f;
            p.LifeTime = TimeSpan.FromMilliseconds(CasinoRNG.GetNumberRange(3000, 6000));

            p.Loop = false;

            p.Position = new Vector2(CasinoRNG.GetNumberRange(-100, 1300), CasinoRNG.GetNumberRange(0, 800));

            p.StartAt(TimeSpan.Zero);

            items.Add(p);
        }

        /// <summary>
        /// Adds a star and a dust particle at random points in and slightly around the area;
        /// negative gravity makes both sink while they drift sideways.
        /// </summary>
        public void AddAreaGlitter(Rectangle area, Color color)
        {
            this.color = color;

            // star
            Particle p = new Particle();

            p.Texture = textureParticle2;

            p.BirthColor = color;
            p.DeathColor = color;
            p.BirthScale = 0.7f;
            p.DeathScale = 0.7f;
            p.Gravity = -0.8f;
            p.Speed = new Vector2(CasinoRNG.GetNumberRangeF(-340, 330), 0.0f);
            p.LifeTime = TimeSpan.FromMilliseconds(CasinoRNG.GetNumberRange(400, 800));
            p.Loop = false;
            // The range reaches 5 past the right edge, and from 15 above the top to 5 below the
            // bottom, so stars can spill just outside the area.
            p.Position = new Vector2(CasinoRNG.GetNumberRange(area.X, area.X + area.Width + 5), CasinoRNG.GetNumberRange(area.Y - 15, area.Y + area.Height + 5));
            p.StartAt(TimeSpan.Zero);

            items.Add(p);

            // dust
            p = new Particle();

            p.Texture = textureParticle;

            p.BirthColor = color;
            p.DeathColor = color;
            p.BirthScale = 0.1f;
            p.DeathScale = 0.1f;
            p.Gravity = -0.8f;
            p.Speed = new Vector2(CasinoRNG.GetNumberRangeF(-190, 180), 0.0f);
            p.LifeTime = TimeSpan.FromMilliseconds(CasinoRNG.GetNumberRange(400, 800));

            p.Loop = false;

            p.Position = new Vector2(CasinoRNG.GetNumberRange(area.X - 5, area.X + area.Width + 5), CasinoRNG.GetNumberRange(area.Y - 10, area.Y + area.Height + 5));

            p.StartAt(TimeSpan.Zero);

            items.Add(p);
        }

        public void Start()
        {
            // Calling Start before any Add leaves the effect off, and a later Add does not switch
            // it on without another Start.
            enabled = items.Count > 0;
        }

        public void Stop()
        {
            enabled = false;
            items.Clear();
        }

        public override void LoadContent(ContentManager content)
        {
            textureParticle = content.Load<Texture2D>(ParticleTextureName);
            textureParticle2 = content.Load<Texture2D>("Core/Textures/particleStar");
            base.LoadContent(content);
        }

        public override void UnLoadContent()
        {
            // The particles are cleared first so that none keeps a reference to the textures
            // disposed below.
            items.Clear();
            if ((textureParticle != null) && (!textureParticle.IsDisposed))
            {
                textureParticle.Dispose();
            }
            textureParticle = null;
            if ((textureParticle2 != null) && (!textureParticle2.IsDisposed))
            {
                textureParticle2.Dispose();
            }
            textureParticle2 = null;
            base.UnLoadContent();
        }

        public override void Update(GameTime gameTime)
        {
            if (enabled)
            {
                // Finished particles are collected here and removed after the loop, so removal
                // does not shift indexes during the iteration.
                List<Particle> expired = new List<Particle>();
                for (int n = 0; n < items.Count; n++)
                {
                    items[n].Update(gameTime);
                    if ((!items[n].Enabled) && (!items[n].Loop))
                    {
                        expired.Add(items[n]);
                    }
                }

                for (int n = 0; n < expired.Count; n++)
                {
                    items.Remove(expired[n]);
                }

                if (AutoEmit)
                {
                    // With AutoEmit off the list can empty while enabled stays true, and drawing
                    // then shows nothing.
                    for (int n = 0; n < expired.Count; n++)
                    {
                        AddRandomFlow(color);
                    }
                }
            }

            base.Update(gameTime);
        }

        public override void Draw(SpriteBatch batch)
        {
            if (enabled)
            {
                // Uses the default batch state; the widget's transitionPosition is passed to each
                // particle as its opacity.
                batch.Begin();
                try
                {

                    for (int n = 0; n < items.Count; n++)
                    {
                        items[n].Draw(batch, transitionPosition);
                    }
                }
                finally
                {
                    batch.End();
                }
            }
        }

        public void DrawEx(SpriteBatch batch, DepthStencilState state)
        {
            if (enabled)
            {
                // Immediate sort with additive blending and the depth-stencil state passed in by
                // the caller.
                batch.Begin(SpriteSortMode.Immediate, BlendState.Additive, null, state, null);
                try
                {
                    for (int n = 0; n < items.Count; n++)
                    {
                        items[n].Draw(batch, transitionPosition);
                    }
                }
                finally
                {
                    batch.End();
                }
            }
        }

        protected override void DoAfterOutTransition()
        {
            Stop();
            base.DoAfterOutTransition();
        }
    }
}
