using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using LionOfNemea.Core.Interfaces;

#if ANDROID && !WINDOWS
using Microsoft.Xna.Framework.Input.Touch;
#else
#endif

namespace LionOfNemea.Core.Widgets
{
    /// <summary>
    /// Base Widget
    /// </summary>
    public abstract class Widget : IWidget
    {
        /// <summary>
        /// The widget manager to which this widget belongs.
        /// </summary>
        protected IWidgetManager manager = null;

        /// <summary>
        /// The current transition direction.
        /// </summary>
        private int transitionDirection = 0;

        public bool ManualLoading;

        protected bool CanLoadContent
        {
            get
            {
                return (!ManualLoading) || 
                        (ManualLoading && manualLoading > 0);
            }
        }

        /// <summary>
        /// When the Widget is loaded by the WidgetManager, it is threaded.
        /// This to make sure that the game doesn't appear to hang while loading widgets.
        /// If this property is false, the widget will be handled in a blocking manner, so no threading.
        /// </summary>
        public bool ThreadedLoading { get; set; }
        /// <summary>
        /// The current state of this widget
        /// </summary>
        private WidgetState state = WidgetState.Active;

        public WidgetState State { get { return state; } }

        public bool NeedUpdate { get { return (state != WidgetState.Hidden); } }

        private bool transitionFlag = false;

        /// <summary>
        /// The position of the transition (e.g. 0.5f is halfway)
        /// </summary>
        protected float transitionPosition = 1.0f;

        /// <summary>
        /// The length (in time) of the transition.
        /// </summary>
        private TimeSpan transitionTime = TimeSpan.Zero;

        /// <summary>
        /// Flag to indicate the exit.
        /// </summary>
        private bool exitFlag = false;
        public bool ExitFlag { get { return exitFlag; } }

        /// <summary>
        /// Flag if this widget should be removed from the WidgetManager when the exit is complete.
        /// </summary>
        private bool removeOnExit = true;

        private bool exitFade = false;

        private IWidget parent = null;

        /// <summary>
        /// The parent Widget to which this widget belongs.
        /// </summary>
        public IWidget Parent
        {
            get { return parent; }
            set { parent = value; }
        }

        protected virtual Color FadeColor
        {
            get { return new Color(transitionPosition,transitionPosition,transitionPosition,transitionPosition); }
        }

        private string contentName = "default";
        public string ContentName { get { return contentName; } set { contentName = value; } }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="widgetManager">
        /// The WidgetManager to which this widget belongs.
        /// </param>
        /// <param name="parent">
        /// The parent widget.
        /// </param>
        public Widget(IWidgetManager widgetManager, IWidget parent)
        {
            this.manager = widgetManager;
            this.parent = parent;

            ThreadedLoading = true;
        }

        /// <summary>
        /// Holds the position of this widget.
        /// </summary>
        public virtual Vector2 Position { get { return Vector2.Zero; } set {} }

        #region IWidget Members
        /// <summary>
        /// Initialize the widget
        /// </summary>
        public virtual void Initialize()
        {
        }

        /// <summary>
        /// Unload all content.
        /// </summary>
        public virtual void UnLoadContent()
        {
        }

        /// <summary>
        /// Event handler for when this widget is added to the WidgetManager
        /// </summary>
        public virtual void AddedToManager()
        {
        }

        /// <summary>
        /// Event handler for when this widget is removed from the WidgetManager
        /// </summary>
        public virtual void RemovedFromManager()
        {
        }

        /// <summary>
        /// Do the fade-in transition
        /// </summary>
        /// <param name="time">
        /// The length of the transition
        /// </param>
        public virtual void FadeInTransition(TimeSpan time)
        {
            DoInitWidget();
            transitionPosition = 0.0f;
            transitionDirection = 1;
            transitionTime = time;
            state = WidgetState.TransitionOn;
            transitionFlag = true;
            exitFlag = false;
            removeOnExit = false;
        }

        /// <summary>
        /// Do the fade-out transition.
        /// </summary>
        /// <param name="time">
        /// The length of the transition
        /// </param>
        public virtual void FadeOutTransition(TimeSpan time)
        {
            if (Visible)
            {
                transitionPosition = 1.0f;
                transitionDirection = -1;
                transitionTime = time;
                state = WidgetState.TransitionOff;
                transitionFlag = true;
            }
        }

        /// <summary>
        /// Event handler for when the current state is changed.
        /// </summary>
        public event EventHandler AfterOutTransition;
        public event EventHandler AfterInTransition;
        /// <summary>
        /// Virtual function which is called when the current state is changed.
        /// </summary>
        protected virtual void DoAfterOutTransition()
        {
            if (AfterOutTransition != null)
                AfterOutTransition(this, EventArgs.Empty);
        }

        /// <summary>
        /// Virtual function which is called when the current state is changed.
        /// </summary>
        protected virtual void DoAfterInTransition()
        {
            if (AfterInTransition != null)
                AfterInTransition(this, EventArgs.Empty);
        }


        /// <summary>
        /// Exit the widget by optionally fading out and removing it from the WidgetManager.
        /// </summary>
        /// <param name="fadeOut">
        /// Do the fade transition or not.
        /// </param>
        /// <param name="remove">
        /// Remove the widget from the WidgetManager.
        /// </param>
        /// <param name="fadeTime">
        /// The length of the fade transition, if fadeOut is true.
        /// </param>
        public void ExitWidget(bool fadeOut, bool remove, TimeSpan fadeTime)
        {
            exitFlag = true;
            removeOnExit = remove;
            exitFade = fadeOut;
            if (fadeOut)
                FadeOutTransition(fadeTime);
        }

        /// <summary>
        /// Event for when the widget exits.
        /// </summary>
        public event EventHandler OnExitWidget;

        /// <summary>
        /// Virtual function which is called when this widget exits.
        /// </summary>
        protected virtual void DoExitWidget()
        {
            if (OnExitWidget != null)
                OnExitWidget.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Indicates if this widget is currently in transition.
        /// </summary>
        public bool InTransition
        {
            get { return transitionPosition != 0.0f && transitionPosition != 1.0f; }
        }

        /// <summary>
        /// Check if the asset is active and thus visible.
        /// </summary>
        public bool IsActive
        {
            get { return state == WidgetState.Active; }
        }

        /// <summary>
        /// Check if this widget is visible
        /// </summary>
        public bool Visible
        {
            get { return state != WidgetState.Hidden; }
            set {
                if (value)
                    state = WidgetState.Active;
                else
                    state = WidgetState.Hidden; 
            }
        }

        /// <summary>
        /// Check if this widget has the focus.
        /// </summary>
        public bool HasFocus
        {
            get 
            {
                bool focused = (manager.FocusedWidget == this);
                if (parent != null)
                    focused = focused || parent.HasFocus;
                return focused;
            }
        }

        /// <summary>
        /// Event handler for when this widget is entered.
        /// </summary>
        protected virtual void DoEnterWidget()
        {
        }

        public Color Color { get { return FadeColor; } }

        /// <summary>
        /// Event handler for when this widget is prepared to be visible.
        /// </summary>
        protected virtual void DoInitWidget()
        {
        }

        /// <summary>
        /// Event handler for when this widget is done with being visible.
        /// </summary>
        protected virtual void DoDoneWidget()
        {
        }

        protected virtual void DoFocusLost()
        {
        }

        protected virtual void DoSetFocus()
        {
        }
        #endregion


        public void BeginManualLoading() { manualLoading++; }
        public void EndManualLoading() { if (manualLoading > 0) manualLoading--; }
        public void ManualLoadContent(ContentManager content)
        {
            BeginManualLoading();
            LoadContent(content);
            EndManualLoading();
        }

        private int manualLoading;
        /// <summary>
        /// Virtual function to update this widget.
        /// </summary>
        /// <param name="gameTime">
        /// The current game time.
        /// </param>
        public virtual void Update(GameTime gameTime)
        {
            if (transitionFlag && !UpdateTransition(gameTime, transitionTime, transitionDirection))
            {
            
                if (transitionDirection < 0)
                {
                    state = WidgetState.Hidden;
                    DoAfterOutTransition();
                    
                    if (exitFlag)
                    {
                        DoDoneWidget();
                        DoExitWidget();
                        if (removeOnExit)
                        {
                            manager.RemoveWidget(this);
                            UnLoadContent();
                        }
                    }
                    transitionFlag = false;
                }
                else if (transitionDirection > 0)
                {
                    state = WidgetState.Active;
                    transitionFlag = false;
                    DoEnterWidget();
                    DoAfterInTransition();
                }
            }
            else
            {
                if (exitFlag && !exitFade)
                {
                    exitFlag = false;
                    DoAfterOutTransition();
                    DoDoneWidget();
                    DoExitWidget();

                    if (removeOnExit)
                    {
                        manager.RemoveWidget(this);
                        UnLoadContent();
                    }
                }
            }
        }

        /// <summary>
        /// Virtual function to update the transition of this widget.
        /// </summary>
        /// <param name="gameTime">
        /// The current game time.
        /// </param>
        /// <param name="time">
        /// The total time the transition will take to request.
        /// </param>
        /// <param name="direction">
        /// The current transition direction (e.g. 1 = incoming, -1 = outgoing)
        /// </param>
        /// <returns>
        /// True if the transition is still on the way, otherwise false.
        /// </returns>
        protected bool UpdateTransition(GameTime gameTime, TimeSpan time, int direction)
        {
            float amount;

            if (time == TimeSpan.Zero)
                amount = 1.0f;
            else
                amount = (float)(gameTime.ElapsedGameTime.TotalMilliseconds / time.TotalMilliseconds);

            // Update the transition position.
            transitionPosition += amount * direction;

            // Check if this is at the end of the transition.
            if ((direction < 0) && (transitionPosition <= 0) ||
                (direction > 0) && (transitionPosition >= 1))
            {
                transitionPosition = MathHelper.Clamp(transitionPosition, 0.0f, 1.0f);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Virtual function for drawing this widget.
        /// </summary>
        /// <param name="spriteBatch">
        /// The SpriteBatch for drawing this widget.
        /// </param>
        public virtual void Draw(SpriteBatch spriteBatch)
        {
        }

        /// <summary>
        /// virtual function for post-rendering this widget.
        /// </summary>
        /// <param name="spriteBatch">
        /// The SpriteBatch for drawing this widget.
        /// </param>
        public virtual void PostRender(SpriteBatch spriteBatch)
        {
        }

        /// <summary>
        /// Virtual function for handling input.
        /// </summary>
        /// <param name="touchState">
        /// The current touch state.
        /// </param>
        /// <param name="gestures">
        /// The current gestures.
        /// </param>
        public virtual void HandleInput(TouchCollection touchState, List<GestureSample> gestures)
        {
        }

        /// <summary>
        /// Virtual function for loading content.
        /// </summary>
        /// <param name="content">
        /// The ContentManager to load with.
        /// </param>
        public virtual void LoadContent(ContentManager content)
        {
        }

        public void RegisterChild(IWidget child)
        {
        }

        public void UnregisterChild(IWidget child)
        {
        }

        public void SetFocus()
        {
            DoSetFocus();
        }

        public void KillFocus() { DoFocusLost(); }
    }
}
