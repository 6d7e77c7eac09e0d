/*
 * Drives a time-based progress value between 0 and 1, and subclasses map that value onto a fade
 * color, slide positions or a scale of Widget2 instances. A caller sets TransitionDirection and
 * TransitionTime, calls StartTransition, then calls Update once per frame. StartTransition resets
 * the position and runs the DoInitTransition hook. Each Update advances the position by elapsed
 * time over duration and runs DoUpdateTransition. When an end is reached, Active turns false and
 * DoTransitionEnd raises OnTransitionEnd. Subclasses only override these hooks and Color.
 */
using System;
using Microsoft.Xna.Framework;

namespace LionOfNemea.Core.Widgets
{
    public class Widget2Transition
    {
        /// <summary>
        /// A positive direction runs the position from 0 up to 1; any other value starts it at 1.
        /// With zero, neither end check below ever matches, so the transition stays active.
        /// </summary>
        public int TransitionDirection = 1;
        /// <summary>
        /// Zero makes the whole range complete on the first Update.
        /// </summary>
        public TimeSpan TransitionTime = TimeSpan.Zero;
        private float transitionPosition = 0f;
        public float TransitionPosition { get { return transitionPosition; } }

        private bool active = false;
        public bool Active { get { return active; } }

        public event EventHandler OnTransitionEnd;

        public virtual Color Color { get { return Color.White; } }

        public void Update(GameTime gameTime)
        {
            if (active)
            {
                // The end hook runs once, on the frame where UpdateTransition first reports
                // completion; later calls do nothing until the next StartTransition.
                active = UpdateTransition(gameTime);
                if (!active)
                    DoTransitionEnd();
            }
        }

        public void StartTransition()
        {
            // A start while running is ignored, but the fields are read live, so changing
            // direction or time mid-run affects the next Update.
            if (active)
                return;

            transitionPosition = (TransitionDirection > 0)?0:1;
            active = true;
            DoInitTransition();
        }

        protected bool UpdateTransition(GameTime gameTime)
        {
            float amount;

            // With 300 ms and 16.7 ms frames, amount is about 0.056, so the run takes about 18
            // updates.
            if (TransitionTime == TimeSpan.Zero)
                amount = 1;
            else
                amount = (float)(gameTime.ElapsedGameTime.TotalMilliseconds / TransitionTime.TotalMilliseconds);

            // Update the transition position.
            transitionPosition += amount * TransitionDirection;

            // Check if this is at the end of the transition.
            if ((TransitionDirection < 0) && (transitionPosition <= 0) ||
                (TransitionDirection > 0) && (transitionPosition >= 1))
            {
                // Snapping drops any overshoot, such as 1.03, so the hook below places widgets
                // exactly at the endpoint.
                transitionPosition = (TransitionDirection > 0) ? 1 : 0;
                DoUpdateTransition(gameTime);
                
                return false;
            }

            DoUpdateTransition(gameTime);

            return true;
        }

        protected virtual void DoInitTransition()
        {
        }

        protected virtual void DoTransitionEnd()
        {
            if (OnTransitionEnd != null)
                OnTransitionEnd(this, EventArgs.Empty);
        }
        protected virtual void DoUpdateTransition(GameTime gameTime)
        {
        }
    }

    public class Widget2FadeTransition : Widget2Transition
    {
        public override Color Color
        {
            get
            {
                // Color multiplied by a float scales all four channels, so position 0.5 gives
                // half-intensity, half-alpha white.
                return base.Color * TransitionPosition;
            }
        }

        public void FadeIn(TimeSpan time)
        {
            TransitionDirection = 1;
            TransitionTime = time;
            StartTransition();
        }

        public void FadeOut(TimeSpan time)
        {
            TransitionTime = time;
            TransitionDirection = -1;
            StartTransition();
        }
    }

    public class Widget2SlideTransition : Widget2Transition
    {
        Vector2 widgetAOrigin;
        Vector2 widgetBOrigin;

        Vector2 distance;
        
        public Widget2 WidgetA;
        public Widget2 WidgetB;

        public Widget2SlideDirection Direction;
        public override Color Color
        {
            get
            {
                return Color.White;
            }
        }

        /// <summary>
        /// Origins are captured once per run; every frame interpolates from them rather than from
        /// the current positions.
        /// </summary>
        protected override void DoInitTransition()
        {
            widgetAOrigin = WidgetA.TopLeft;
            widgetBOrigin = WidgetB.TopLeft;

            if (TransitionDirection > 0)
            {
                distance = widgetBOrigin - widgetAOrigin;
            }
            else
            {
                distance = widgetAOrigin - widgetBOrigin;
            }

            WidgetA.Visible = true;
            WidgetB.Visible = true;
        }

        protected override void DoUpdateTransition(GameTime gameTime)
        {
            // Mirroring makes amount rise from 0 to 1 in both directions. The two distance signs
            // cancel against TransitionDirection below, so either direction shifts both widgets by
            // A's origin minus B's origin. For example, with A at x 0 and B at x 800, both move by
            // -800 and B ends where A began.
            float amount = TransitionPosition;

            if (TransitionDirection < 0)
            {
                amount = 1f - amount;
            }
            
            if (Direction == Widget2SlideDirection.Horizontal)
            {
                // SmoothStep eases the start and end of the motion instead of moving linearly.
                WidgetA.TopLeft = new Vector2(MathHelper.SmoothStep(widgetAOrigin.X, widgetAOrigin.X - (distance.X * TransitionDirection), amount), WidgetA.TopLeft.Y);
                WidgetB.TopLeft = new Vector2(MathHelper.SmoothStep(widgetBOrigin.X, widgetBOrigin.X - (distance.X * TransitionDirection), amount), WidgetB.TopLeft.Y);
            }
            else
            {
                WidgetA.TopLeft = new Vector2(WidgetA.TopLeft.X, MathHelper.SmoothStep(widgetAOrigin.Y, widgetAOrigin.Y - (distance.Y * TransitionDirection), amount));
                WidgetB.TopLeft = new Vector2(WidgetB.TopLeft.X, MathHelper.SmoothStep(widgetBOrigin.Y, widgetBOrigin.Y - (distance.Y * TransitionDirection), amount));
         
            }
        }

        protected override void DoTransitionEnd()
        {
            // A positive run finishes by hiding A and running its out-transition hooks; any other
            // run runs B's enter hooks instead.
            if (TransitionDirection > 0)
            {
                WidgetA.DoAfterOutTransition();
                WidgetA.DoDoneWidget();
                WidgetA.Visible = false;
            }
            else
            {
                WidgetB.DoEnterWidget();
                WidgetB.DoAfterInTransition();
            }

            base.DoTransitionEnd();
        }
    }

    public class Widget2ScaleTransition : Widget2Transition
    {
        public float Scale = 1f;
        private float transitionScale;
        public float TransitionScale { get { return transitionScale; } }

        public Widget2 Widget;

        public override Color Color
        {
            get
            {
                return Color.White;
            }
        }

        protected override void DoUpdateTransition(GameTime gameTime)
        {
            // The scale grows with progress: Scale 2 at position 0.25 gives 0.5. It is still
            // computed when Widget is null.
            transitionScale = Scale * TransitionPosition;

            if (Widget != null)
                Widget.Scale = transitionScale;
        }
    }

    public class Widget2VerticalSlideTransition : Widget2Transition
    {
        public Widget2 Widget;

        protected float distance;
        protected Vector2 widgetOrigin;

        protected override void DoInitTransition()
        {
            // A positive direction moves the widget down by its height, and any other direction
            // moves it up by its height. For example, height 679 from Y -657 ends at Y 22.
            distance = -Widget.Height;
            widgetOrigin = Widget.TopLeft;
            Widget.Visible = true;
        }

        protected override void DoUpdateTransition(GameTime gameTime)
        {

            float amount = TransitionPosition;

            if (TransitionDirection < 0)
            {
                amount = 1f - amount;
            }

            float slideAmount = distance * amount * TransitionDirection;
            float wPosY = widgetOrigin.Y - slideAmount;

            Widget.TopLeft = new Vector2(widgetOrigin.X, wPosY);
        }
    }

    public class Widget2VerticalScreenSlideTransition : Widget2VerticalSlideTransition
    {
        public int Dir = 1;
        public int PageHeight = 480;
        protected override void DoInitTransition()
        {
            // Unlike the base, this leaves visibility unchanged. The offset is PageHeight times
            // Dir whichever way TransitionDirection runs, so 480 with Dir -1 moves the widget up
            // 480.
            distance = PageHeight * Dir;
            widgetOrigin = Widget.TopLeft;
        }

        protected override void DoUpdateTransition(GameTime gameTime)
        {

            float amount = TransitionPosition;

            if (TransitionDirection < 0)
            {
                amount = 1f - amount;
            }

            float slideAmount = distance * amount;

            Widget.TopLeft = new Vector2(widgetOrigin.X, widgetOrigin.Y + slideAmount);
        }
    }
}
