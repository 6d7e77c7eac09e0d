/*
 * Models one sprite particle with a delayed start, a lifetime and a 400 ms fade at each end.
 * StartAt copies the public start values into the private running state and starts both
 * animations. Update waits out the delay, moves by Speed and Gravity each frame, and blends color
 * and scale over the lifetime. It then fades out and either stops or, when Loop is set, restarts.
 * Subclasses hook in through DoUpdate and DoDraw.
 */
namespace LionOfNemea.Core.Particles
{
    using System;
    using LionOfNemea.Core.Animation;
    using LionOfNemea.Core.SpriteBatchExt;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;

    public class Particle
    {
        public TimeSpan LifeTime = TimeSpan.FromSeconds(1);

        public Vector2 Speed = Vector2.Zero;

        public float BirthScale = 1.0f;

        public float DeathScale = 1.0f;

        public Color BirthColor = Color.Yellow;

        public Color DeathColor = Color.Red;

        public Vector2 Position = Vector2.Zero;

        public Texture2D Texture;

        public float Gravity = 0.0f;

        public float Rotation = 0.0f;

        public bool Loop = false;

        public bool BatchDraw = false;

        private bool enabled;

        private Color color;

        /// <summary>
        /// The current position. Position is only the spawn point, which is read again at each
        /// StartAt.
        /// </summary>
        internal Vector2 position;

        /// <summary>
        /// 0 while the lifetime runs, 1 during the closing fade.
        /// </summary>
        private int state = 0;

        private float fade = 0.0f;

        private float scale = 1.0f;

        private TimeSpan delta;

        private TimeSpan delay;

        private TimeBasedAnimation animationLifeTime = new TimeBasedAnimation();

        private TimeBasedAnimation animationFade = new TimeBasedAnimation();

        public bool Enabled
        {
            get { return enabled; }
        }


        public virtual void StartAt(TimeSpan time)
        {
            position = Position;
            delay = time;
            delta = TimeSpan.Zero;
            color = BirthColor;
            scale = BirthScale;
            fade = 0.0f;
            state = 0;
            animationLifeTime.Start(LifeTime, 1);
            animationFade.Start(TimeSpan.FromMilliseconds(400), 1);
            enabled = true;
        }

        public void Update(GameTime gameTime)
        {
            if (enabled)
            {
                // While the particle waits, fade stays at 0 from StartAt, so Draw still runs but
                // with a fully transparent color.
                if (delta < delay)
                {
                    delta += gameTime.ElapsedGameTime;
                    return;
                }

                animationFade.Update(gameTime);
                fade = animationFade.Position;

                if ((!animationFade.Enabled) && (state == 1))
                {
                    if (!Loop)
                    {
                        enabled = false;
                        return;
                    }
                    else
                    {
                        // Restarting reapplies the same delay and jumps back to Position.
                        StartAt(delay);
                        return;
                    }
                }

                animationLifeTime.Update(gameTime);
                // Speed and Gravity are steps per update and are not scaled by elapsed time, so
                // the motion follows the frame rate.
                position += Speed;
                position.Y -= Gravity;

                if (BirthColor != DeathColor)
                {
                    color = Color.Lerp(BirthColor, DeathColor, animationLifeTime.Position);
                }

                if (BirthScale != DeathScale)
                {
                    scale = MathHelper.SmoothStep(BirthScale, DeathScale, animationLifeTime.Position);
                }


                // When the lifetime ends, the fade animation restarts with -1 and the particle
                // enters state 1; the next finished fade then ends or loops it.
                if ((!animationLifeTime.Enabled)  && (state == 0))
                {
                    state = 1;
                    animationFade.Start(TimeSpan.FromMilliseconds(400), -1);
                }

                DoUpdate(gameTime);

                // Only a vertical Speed can trigger these 0 and 480 cut-offs; movement from
                // Gravity never does.
                if ((position.Y < 0.0f) && (Speed.Y < 0.0f))
                {
                    enabled = false;
                }

                if ((position.Y > 480.0f) && (Speed.Y > 0.0f))
                {
                    enabled = false;
                }
            }
        }

        /// <summary>
        /// Unless BatchDraw is set, the caller must already have begun the batch.
        /// </summary>
        public void Draw(SpriteBatch batch, float opacity)
        {
            if (enabled)
            {
                if (BatchDraw)
                {
                    batch.Begin(SpriteSortMode.Deferred, BlendState.Additive);
                }

                // The color is scaled by both the fade and the caller's opacity: a fade of 0.5
                // with an opacity of 0.8 gives 40 percent.
                DoDraw(batch, opacity, color * fade * opacity, scale);

                if (BatchDraw)
                {
                    batch.End();
                }
            }
        }

        protected virtual void DoDraw(SpriteBatch batch, float opacity, Color color, float scale)
        {
            if (enabled)
            {
                // The origin is the top-left corner, and Rotation is passed unchanged, in radians.
                batch.Draw(Texture, position, null, color, Rotation, Vector2.Zero, scale, SpriteEffects.None, 0.0f);
            }
        }

        protected virtual void DoUpdate(GameTime gameTime)
        {
        }
    }
}
