/*
 * Runs a one-off glitter burst inside Area and reports when it ends. AddAreaGlitter adds three
 * star particles and stores the color; Start resets the refill count and turns the effect on if
 * particles exist. Each Update removes finished particles and, until MaxEmitter refills have run,
 * calls AddAreaGlitter once per removed particle, with each call adding three more. Once the list
 * empties, the effect switches itself off and raises OnFinished a single time, because Update
 * skips all work while disabled.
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
    using SpriteBatchExt;
    using Widgets;

    public class GlitterEffects2 : Widget
    {
        private bool enabled;

        private Texture2D textureParticle;

        private List<Particle> items = new List<Particle>();

        private Color color;

        /// <summary>
        /// Counts the refills done since Start; Update compares it with MaxEmitter to cap how many
        /// AddAreaGlitter calls it makes.
        /// </summary>
        private int emittercount = 0;

        public int MaxEmitter = 0;

        /// <summary>
        /// Must be set before AddAreaGlitter; with Rectangle.Empty every particle spawns near the
        /// origin.
        /// </summary>
        public Rectangle Area = Rectangle.Empty;

        public bool Enabled
        {
            get
            {
                return enabled;
            }
        }

        /// <summary>
        /// Raised from inside Update, on the frame in which the last particle is removed.
        /// </summary>
        public event EventHandler OnFinished;

        public GlitterEffects2(IWidgetManager manager, IWidget parent)
            : base(manager, parent)
        {
        }

        /// <summary>
        /// The three star particles differ in sideways speed, spawn box and size; lifetimes of 200
        /// to 1000 ms make them expire on staggered frames.
        /// </summary>
        public void AddAreaGlitter(Color color)
        {
            Particle p = new Particle();
            p.Texture = textureParticle;
            p.BirthColor = color;
            p.DeathColor = color;
            p.BirthScale = 0.4f;
            p.DeathScale = 0.4f;
            p.Gravity = -0.6f;
            p.Speed = new Vector2(CasinoRNG.GetNumberRangeF(-240, 230), 0.0f);
            p.LifeTime = TimeSpan.FromMilliseconds(CasinoRNG.GetNumberRange(200, 1000));

            p.Loop = false;

            p.Position = new Vector2(CasinoRNG.GetNumberRange(Area.X, Area.X + Area.Width + 5), CasinoRNG.GetNumberRange(Area.Y - 10, Area.Y + Area.Height));

            p.StartAt(TimeSpan.Zero);

            items.Add(p);

            p = new Particle();

            p.Texture = textureParticle;

            p.BirthColor = color;
            p.DeathColor = color;
            p.BirthScale = 0.4f;
            p.DeathScale = 0.4f;
            p.Gravity = -0.6f;
            p.Speed = new Vector2(CasinoRNG.GetNumberRangeF(-190, 180), 0.0f);
            p.LifeTime = TimeSpan.FromMilliseconds(CasinoRNG.GetNumberRange(200, 1000));

            p.Loop = false;

            // This particle stays within Area itself, unlike the first and third, which reach 5
            // past the right edge and 10 above the top.
            p.Position = new Vector2(CasinoRNG.GetNumberRange(Area.X, Area.X + Area.Width), CasinoRNG.GetNumberRange(Area.Y, Area.Y + Area.Height));

            p.StartAt(TimeSpan.Zero);

            items.Add(p);

            // Update passes this stored color to later refills.
            this.color = color;

            p = new Particle();

            p.Texture = textureParticle;

            p.BirthColor = color;
            p.DeathColor = color;
            p.BirthScale = 0.55f;
            p.DeathScale = 0.55f;
            p.Gravity = -0.6f;
            p.Speed = new Vector2(CasinoRNG.GetNumberRangeF(-240, 230), 0.0f);
            p.LifeTime = TimeSpan.FromMilliseconds(CasinoRNG.GetNumberRange(200, 1000));

            p.Loop = false;

            p.Position = new Vector2(CasinoRNG.GetNumberRange(Area.X, Area.X + Area.Width + 5), CasinoRNG.GetNumberRange(Area.Y - 10, Area.Y + Area.Height));

            p.StartAt(TimeSpan.Zero);

            items.Add(p);
        }

        public void Start()
        {
            // Resetting the count lets a restarted burst get its full MaxEmitter refills again.
            emittercount = 0;
            enabled = items.Count > 0;
        }

        public void Stop()
        {
            enabled = false;
            items.Clear();
        }

        public override void LoadContent(ContentManager content)
        {
            textureParticle = content.Load<Texture2D>("Core/Textures/particlestar");
            base.LoadContent(content);
        }

        public override void UnLoadContent()
        {
            if ((textureParticle != null) && (!textureParticle.IsDisposed))
            {
                textureParticle.Dispose();
            }
            textureParticle = null;

            base.UnLoadContent();
        }

        public override void Update(GameTime gameTime)
        {
            if (enabled)
            {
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

                // Example: with MaxEmitter 2, if two particles expire in one frame, two calls add
                // six particles and the count reaches 2; later expiries add none.
                if (emittercount < MaxEmitter)
                {
                    for (int n = 0; n < expired.Count; n++)
                    {
                        AddAreaGlitter(color);
                        emittercount++;
                        if (emittercount >= MaxEmitter)
                        {
                            break;
                        }
                    }
                }

                // Recomputed every frame, so the effect ends as soon as no particle remains.
                enabled = (items.Count > 0);

                if ((!enabled) && (OnFinished != null))
                {
                    OnFinished(this, EventArgs.Empty);
                }
            }

            base.Update(gameTime);
        }

        public override void Draw(SpriteBatch batch)
        {
            if (enabled)
            {
                // Deferred additive batch; DrawEx uses Immediate sorting with the depth-stencil
                // state passed in by the caller instead.
                batch.Begin(SpriteSortMode.Deferred, BlendState.Additive);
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
            // Clears leftover particles after the fade-out; OnFinished is not raised on this path.
            Stop();
            base.DoAfterOutTransition();
        }
    }
}
