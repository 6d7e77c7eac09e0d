/*
 * Provides two frame-based sprite animation bases for the lion slot objects. SlotAnimation steps a
 * frame index on a fixed millisecond interval. It either wraps back to LoopAt, optionally pausing
 * through loopwait, or stops on the last frame and raises OnFinished. Subclasses override
 * LoadContent and Draw to render the current animationIndex. Animation is a Widget that instead
 * derives its frame from total enabled time, reports frame changes through UpdateAnimation, and
 * can switch itself off through RunOnce or StopAt. Both classes reset their progress only in the
 * Enabled setter, so toggling Enabled restarts playback.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using LionOfNemea.Core.Animation;
using LionOfNemea.Core.Interfaces;
using LionOfNemea.Core.SpriteBatchExt;
using LionOfNemea.Core.Widgets;

namespace LionOfNemea.Objects.Lion
{
    public class SlotAnimation
    {
        #region Fields

        internal int animationIndex;
        internal int animationFrameCount;
        internal int animationFramesPerSecond;
        internal float elapsedTime;
        private bool enabled;
        internal bool isLoaded;
        private bool loop;
        internal bool animation;
        /// <summary>
        /// Frame index to jump back to after the last frame in Loop mode; 0 replays the whole clip,
        /// while 15 on a 30-frame clip repeats only frames 15 to 29.
        /// </summary>
        public int LoopAt;

        public int Width, Height;
        private float scale = 1;
        /// <summary>
        /// Draw offset that keeps a scaled frame centred on the unscaled Width by Height box; only
        /// the Scale setter recomputes it.
        /// </summary>
        internal Vector2 scaleOffset = Vector2.Zero;

        /// <summary>
        /// Pause timer started at each loop wrap when LoopWait is positive; Update holds the
        /// current frame while it reports Enabled.
        /// </summary>
        internal TimeBasedAnimation loopwait = new TimeBasedAnimation();
        public TimeSpan LoopWait = TimeSpan.Zero;
        #endregion

        #region Properties

        /// <summary>
        /// Changing Enabled restarts the clip from frame 0 and sets the animation flag to match, so
        /// enabling starts playback and disabling stops it; assigning the current value does
        /// nothing.
        /// </summary>
        public virtual bool Enabled
        {
            get { return enabled; }
            set
            {
                if (enabled != value)
                {
                    enabled = value;

                    animationIndex = 0;
                    elapsedTime = 0;
                    loop = false;

                    animation = value;
                }
            }
        }

        public bool IsLoaded
        {
            get { return isLoaded; }
        }

        public int DrawOffsetX { get; set; }
        public int DrawOffsetY { get; set; }

        public AnimationType Type { get; set; }

        public bool IsAnimating
        {
            get { return animation; }
        }

        /// <summary>
        /// Set Width and Height before Scale, because the offset is computed from them only when
        /// Scale changes. Both branches give Width/2 (integer division) minus Width*Scale/2. For
        /// Width 100, Scale 0.5 gives +25 and Scale 2 gives -50, shifting the enlarged frame up and
        /// left so its centre stays put.
        /// </summary>
        public float Scale
        {
            get { return scale; }
            set
            {
                if (scale != value)
                {
                    scale = value;

                    if (scale != 1)
                    {
                        if (scale < 1)
                        {
                            scaleOffset.X = (Width / 2) - ((Width * Scale) / 2);
                            scaleOffset.Y = (Height / 2) - ((Height * Scale) / 2);
                        }
                        else
                        {
                            scaleOffset.X = -((Width * Scale) / 2 - Width / 2);
                            scaleOffset.Y = -((Height * Scale) / 2 - Height / 2);
                        }
                    }
                    else
                        scaleOffset = Vector2.Zero;
                }
            }
        }

        #endregion

        #region Methods

        public SlotAnimation(int frameCount)
        {
            animationFramesPerSecond = 12;
            animationFrameCount = frameCount;

            Type = AnimationType.Loop;
        }

        public virtual void Update(GameTime gameTime)
        {
            if (Enabled)
            {
                // After a play-once clip finishes, animation is false while Enabled is still true.
                // The next Update then clears the backing field directly, bypassing the setter, so
                // the last frame index is kept.
                if (animation)
                {
                    loopwait.Update(gameTime);

                    if (loopwait.Enabled)
                        return;

                    elapsedTime += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                    // The frame interval uses integer division: at 12 frames per second a frame
                    // advances once 83 ms have accumulated. Any excess is dropped, because
                    // elapsedTime is reset to 0 rather than reduced.
                    if (elapsedTime >= (1000 / animationFramesPerSecond))
                    {
                        animationIndex++;

                        if (animationIndex >= animationFrameCount)
                        {
                            if (Type == AnimationType.Loop)
                            {
                                if (!loop)
                                {
                                    loop = true;
                                }

                                if (loop)
                                {
                                    // Wrap to LoopAt rather than 0, then start the LoopWait pause,
                                    // if one is set, before the next frame advances.
                                    animationIndex = LoopAt;

                                    if (LoopWait > TimeSpan.Zero)
                                        loopwait.Start(LoopWait, 1);
                                }
                                else
                                    animationIndex = 0;              
                            }
                            else
                            {                              
                                // Play-once clips stay on their final frame, stop animating and
                                // notify OnFinished subscribers once per run, since Update stops
                                // advancing until Enabled is toggled.
                                animationIndex = animationFrameCount - 1;
                                animation = false;

                                if (OnFinished != null)
                                    OnFinished(this, EventArgs.Empty);
                            }
                        }

                        elapsedTime = 0;
                    }
                }
                else
                    enabled = false;
            }
        }

        public virtual void LoadContent(ContentManager content)
        {
        }

        public virtual void ReleaseContent()
        {
            isLoaded = false;
        }

        public virtual void Draw(SpriteBatch spriteBatch, Vector2 drawPosition, bool batch)
        {
        }
        #endregion

        #region Events

        public event EventHandler OnFinished;

        #endregion
    }

    /// <summary>
    /// Widget animation whose frame is computed from the time since enabling rather than stepped
    /// per tick, so a slow tick skips indices instead of lagging behind.
    /// </summary>
    public class Animation : Widget
    {
        #region Fields

        private bool enabled;
        private int animationFrameCount,
                    animationFramesPerSecond;
        internal int animationIndex;

        private int totalAnimationFrames,
                    stopAtIndex;
        private bool stoppingAt;
        private float time;

        AnimationType animationType = AnimationType.Loop;

        #endregion

        #region Properties

        public int AnimationFrameCount
        {
            get { return animationFrameCount; }
            set { animationFrameCount = value; }
        }

        public int AnimationFramesPerSecond
        {
            get { return animationFramesPerSecond; }
            set { animationFramesPerSecond = value; }
        }

        public AnimationType AnimationType
        {
            get { return animationType; }
            set { animationType = value; }
        }

        /// <summary>
        /// Toggling resets progress: time goes to 0 and animationIndex to -1, which Draw treats as
        /// nothing to show until the first Update. It also cancels any pending StopAt.
        /// </summary>
        public bool Enabled
        {
            get { return enabled; }
            set
            {
                if (enabled != value)
                {
                    enabled = value;

                    totalAnimationFrames = 0;
                    animationIndex = -1;
                    stopAtIndex = 0;
                    stoppingAt = false;
                    time = 0;
                }
            }
        }

        public int X { get; set; }
        public int Y { get; set; }
        #endregion

        #region Methods

        public Animation(IWidgetManager manager, IWidget parent)
            : base(manager, parent)
        {
        }

        public override void Update(GameTime gameTime)
        {
            if (Enabled)
            {
                time += (float)gameTime.ElapsedGameTime.TotalSeconds;

                int index = animationIndex;

                // Frame from total time: with 15 frames per second and 15 frames, 0.5 s gives
                // index 7 and 1.0 s wraps to 0. Set AnimationFrameCount and
                // AnimationFramesPerSecond before enabling.
                animationIndex = (int)(time * animationFramesPerSecond) % animationFrameCount;

                totalAnimationFrames += (int)(time * animationFramesPerSecond / AnimationFrameCount);

                if (animationType == AnimationType.RunOnce)
                {
                    // In RunOnce mode a wrap shows up as a new index smaller than the previous
                    // one. That disables the widget and hands index AnimationFrameCount, one past
                    // the last frame, to UpdateAnimation.
                    Enabled = index <= animationIndex;

                    if (!Enabled)
                    {
                        animationIndex = AnimationFrameCount;
                        UpdateAnimation(gameTime, animationIndex);
                    }
                }

                if (stoppingAt)
                {
                    // Disabling through the setter resets animationIndex to -1, so the index is
                    // saved and restored to let UpdateAnimation below receive the stop frame.
                    int stopIndex = animationIndex;
                    Enabled = !(animationIndex == stopAtIndex);
                    animationIndex = stopIndex;
                }

                if (index != animationIndex)
                    UpdateAnimation(gameTime, animationIndex);
            }

            base.Update(gameTime);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (enabled)
            {
                // Subclasses draw only while enabled and after the first Update has set a frame
                // index.
                if(animationIndex >= 0)
                    DrawAnimation(spriteBatch);
            }

            base.Draw(spriteBatch);
        }

        /// <summary>
        /// Called from Update only when the computed frame changes, plus once with the past-the-end
        /// index when a RunOnce pass wraps.
        /// </summary>
        protected virtual void UpdateAnimation(GameTime gameTime, int animationFrame)
        {
        }

        protected virtual void DrawAnimation(SpriteBatch spriteBatch)
        {
        }

        /// <summary>
        /// Arms a stop: Update disables the widget on the first tick whose computed frame equals
        /// this index. Any change of Enabled clears the armed stop.
        /// </summary>
        public void StopAt(int animationIndex)
        {
            stoppingAt = true;
            stopAtIndex = animationIndex;
        }

        #endregion
    }
}
