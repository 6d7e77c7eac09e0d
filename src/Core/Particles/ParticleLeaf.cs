/*
 * A falling, spinning leaf particle. StartAt rerolls gravity, spin, sideways speed, scale,
 * lifetime and blend choice before calling the base, so values a caller sets for these are
 * replaced, and a looping leaf rerolls on every cycle. DoDraw opens its own batches, so it must
 * not run inside an open Begin, including when BatchDraw is set.
 */
using System;
using Microsoft.Xna.Framework;

namespace LionOfNemea.Core.Particles
{
    using LionOfNemea.Core.RNG;
    using LionOfNemea.Core.SpriteBatchExt;
    using Microsoft.Xna.Framework.Graphics;

    public class ParticleLeaf : Particle
    {
        private float rotspeed = 0.5f;

        private float addValue = 0.34f;

        private bool additive;

        public Texture2D TextureAdditive;

        public override void StartAt(TimeSpan time)
        {
            // A Gravity of about -4 to -5 makes the leaf sink that many units per update.
            Gravity = -CasinoRNG.GetNumberRange(4, 5);
            additive = CasinoRNG.GetNumberRange(1, 100) < 50;
            rotspeed = CasinoRNG.GetNumberRangeF(50, 100);

            if (CasinoRNG.GetNumberRange(1, 100) > 50)
            {
                rotspeed *= -1;
            }

            Speed.X = CasinoRNG.GetNumberRangeF(-200, 200);
            BirthColor = Color.White;
            DeathColor = Color.White;
            BirthScale = CasinoRNG.GetNumberRange(40, 100) / 100.0f;
            DeathScale = BirthScale;
            LifeTime = TimeSpan.FromMilliseconds(CasinoRNG.GetNumberRange(7000, 9000));
            addValue = CasinoRNG.GetNumberRange(30, 50) / 100.0f;
            // Rotation is kept in degrees here and converted to radians only when the leaf is
            // drawn.
            Rotation = CasinoRNG.GetNumberRange(0, 360);
            base.StartAt(time);
        }
        protected override void DoUpdate(GameTime gameTime)
        {
            if (Enabled)
            {
                Rotation += rotspeed;
            }
        }

        protected override void DoDraw(SpriteBatch batch, float opacity, Color color, float scale)
        {
            if (Enabled)
            {
                // Additive leaves use TextureAdditive in both passes, so it must be set whenever a
                // leaf may be additive.
                Texture2D texture = (additive) ? TextureAdditive : Texture;
                batch.Begin();

                try
                {
                    batch.Draw(texture, position, null, color, MathHelper.ToRadians(Rotation), Vector2.Zero, scale, SpriteEffects.None, 0.0f);
                }
                finally
                {
                    batch.End();
                }

                if (additive)
                {
                    batch.Begin(SpriteSortMode.Deferred, BlendState.Additive);

                    try
                    {
                        // The second pass adds a glow at 30 to 50 percent of the color.
                        batch.Draw(texture, position, null, color * addValue, MathHelper.ToRadians(Rotation), Vector2.Zero, scale, SpriteEffects.None, 0.0f);
                    }
                    finally
                    {
                        batch.End();
                    }
                }
            }
        }
    }
}
