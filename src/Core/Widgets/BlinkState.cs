using System;
using Microsoft.Xna.Framework;
using LionOfNemea.Core.Interfaces;

namespace LionOfNemea.Core.Widgets
{
    /// <summary>
    /// An on/off oscillator shared by blinking widgets: while enabled, StatePosition runs
    /// from 0 to 1 and back once a period, and State is on in the upper half.
    /// </summary>
    public class BlinkState : IBlinkState
    {
        private static readonly TimeSpan period = TimeSpan.FromMilliseconds(800);
        private TimeSpan time = TimeSpan.Zero;
        private bool enabled;

        public bool Enabled
        {
            get { return enabled; }
            set
            {
                enabled = value;
                if (!enabled)
                    time = TimeSpan.Zero;
            }
        }

        public bool State
        {
            get { return enabled && StatePosition >= 0.5f; }
        }

        public float StatePosition
        {
            get
            {
                float phase = (float)(time.TotalMilliseconds / period.TotalMilliseconds);
                return phase < 0.5f ? phase * 2f : 2f - phase * 2f;
            }
        }

        public void Update(GameTime gameTime)
        {
            if (enabled)
                time = TimeSpan.FromTicks((time + gameTime.ElapsedGameTime).Ticks % period.Ticks);
        }
    }
}
