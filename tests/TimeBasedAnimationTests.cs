/*
 * Checks TimeBasedAnimation: Start sets a duration and direction, each Update advances the
 * position by the elapsed game time, and at the end the animation raises OnFinished once and
 * disables itself.
 */
using System;
using LionOfNemea.Core.Animation;
using Microsoft.Xna.Framework;
using Xunit;

namespace LionOfNemea.Tests
{
    public class TimeBasedAnimationTests
    {
        static GameTime Step(int ms)
        {
            // Only the elapsed time is set; total game time stays zero.
            return new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(ms));
        }

        [Theory]
        [InlineData(1, 0.25f, 1f)]
        [InlineData(-1, 0.75f, 0f)]
        public void PositionRunsOverTheDurationAndFinishesOnce(int dir, float quarter, float end)
        {
            var animation = new TimeBasedAnimation();
            int finished = 0;
            animation.OnFinished += (s, e) => finished++;

            // A quarter of 400 ms gives 0.25 running forward and 0.75 running backward, since
            // backward runs from 1 to 0.
            animation.Start(TimeSpan.FromMilliseconds(400), dir);
            animation.Update(Step(100));
            Assert.Equal(quarter, animation.Position, 3);
            Assert.False(animation.Finished);

            // Overshooting the duration clamps to the end, and later updates raise no second
            // OnFinished.
            animation.Update(Step(500));
            Assert.Equal(end, animation.Position);
            Assert.True(animation.Finished);
            animation.Update(Step(100));
            animation.Update(Step(100));
            Assert.Equal(1, finished);
            Assert.False(animation.Enabled);
        }

        [Fact]
        public void StopHoldsThePositionAndResetRewinds()
        {
            var animation = new TimeBasedAnimation();
            animation.Start(TimeSpan.FromMilliseconds(400), 1);
            animation.Update(Step(200));
            // Stop keeps the position reached at 200 ms; Reset then puts it at the start of the
            // given direction.
            animation.Stop();
            animation.Update(Step(100));
            Assert.Equal(0.5f, animation.Position, 3);
            Assert.False(animation.Enabled);

            animation.Reset(1);
            Assert.Equal(0f, animation.Position);
            animation.Reset(-1);
            Assert.Equal(1f, animation.Position);
        }
    }
}
