using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using LionOfNemea.Core.Interfaces;

namespace LionOfNemea.Core.Widgets
{
    /// <summary>
    /// Widget with a position relative to its parent. A Widget2 whose parent is a Widget2 is that
    /// parent's child: the parent loads, updates, draws and passes input to it. Transitions
    /// (fade, slide, scale) run on it through ExecuteInTransition and ExecuteOutTransition.
    /// </summary>
    public abstract class Widget2 : IWidget
    {
        #region Fields

        /// <summary>
        /// The widget manager to which this widget belongs.
        /// </summary>
        protected IWidgetManager manager;

        /// <summary>
        /// True once the content is loaded, false after it is unloaded.
        /// </summary>
        protected volatile bool isLoaded;

        /// <summary>
        /// The widget is loaded only through ManualLoadContent, never by the WidgetManager.
        /// </summary>
        public bool ManualLoading;

        /// <summary>
        /// Scale with which the widget draws itself (set by scale transitions).
        /// </summary>
        public float Scale = 1f;

        private IWidget parent;
        private readonly List<Widget2> children = new List<Widget2>();
        private Widget2Transition transition;
        private bool outTransition;
        private bool visible = true;
        /// <summary>
        /// Depth of ManualLoadContent calls running on this widget. It is a counter rather than a
        /// flag so that a nested call does not end the outer one.
        /// </summary>
        private int manualLoading;
        private string contentName = "default";

        #endregion

        #region Properties

        /// <summary>
        /// The position relative to the parent.
        /// </summary>
        public Vector2 TopLeft { get; set; }

        /// <summary>
        /// The absolute position: the parent's position plus TopLeft.
        /// </summary>
        public Vector2 Position
        {
            // Recurses up through the parents, so moving a parent moves every descendant with it.
            get { return parent != null ? parent.Position + TopLeft : TopLeft; }
        }

        public int Width { get; set; }
        public int Height { get; set; }

        public IWidget Parent
        {
            get { return parent; }
            set
            {
                if (parent != null)
                    parent.UnregisterChild(this);
                parent = value;
                if (parent != null)
                    parent.RegisterChild(this);
            }
        }

        public string ContentName
        {
            get { return contentName; }
            set { contentName = value; }
        }

        public bool Visible
        {
            get { return visible; }
            set { visible = value; }
        }

        public bool ThreadedLoading { get; set; }

        protected bool CanLoadContent
        {
            // The counter belongs to this widget alone: a ManualLoading child of a manually loaded
            // parent is still not loaded by the parent's LoadContent.
            get { return !ManualLoading || manualLoading > 0; }
        }

        /// <summary>
        /// The running transition, or null.
        /// </summary>
        public Widget2Transition Transition
        {
            get { return transition; }
        }

        public bool InTransition
        {
            get { return transition != null && transition.Active; }
        }

        public bool IsActive
        {
            get { return visible && !InTransition; }
        }

        public bool HasFocus
        {
            // True when this widget or any ancestor is the focused widget, so the manager's input
            // reaches a focused widget's whole subtree.
            get { return manager.FocusedWidget == this || (parent != null && parent.HasFocus); }
        }

        public virtual bool NeedUpdate
        {
            // A hidden widget keeps updating while its transition is active, so that transition
            // can reach its end.
            get { return visible || InTransition; }
        }

        public bool ExitFlag
        {
            get { return false; }
        }

        /// <summary>
        /// The fade colour: the running transition's, else the parent's, else white.
        /// </summary>
        public Color Color
        {
            get
            {
                // A running transition's colour wins over the parent's, so a fade on a parent
                // reaches every child that has none of its own.
                if (transition != null)
                    return transition.Color;
                if (parent != null)
                    return parent.Color;
                return Color.White;
            }
        }

        #endregion

        #region Methods

        public Widget2(IWidgetManager manager, IWidget parent)
        {
            this.manager = manager;
            ThreadedLoading = true;
            // Set last: the parent registers this child before any derived constructor body has
            // run.
            Parent = parent;
        }

        public virtual void Initialize()
        {
            // A snapshot, so a child may change the children list (by setting Parent) without
            // breaking the loop.
            foreach (var child in children.ToArray())
                child.Initialize();
        }

        public void RegisterChild(IWidget widget)
        {
            var child = widget as Widget2;
            // Only Widget2 children are kept, and each only once.
            if (child != null && !children.Contains(child))
                children.Add(child);
        }

        public void UnregisterChild(IWidget widget)
        {
            children.Remove(widget as Widget2);
        }

        public virtual void AddedToManager()
        {
        }

        public virtual void RemovedFromManager()
        {
        }

        public void ManualLoadContent(ContentManager content)
        {
            // The finally restores the counter even when loading throws.
            manualLoading++;
            try
            {
                LoadContent(content);
            }
            finally
            {
                manualLoading--;
            }
        }

        /// <summary>
        /// Loads this widget, then its children from the same ContentManager; a ManualLoading
        /// widget only through ManualLoadContent.
        /// </summary>
        public void LoadContent(ContentManager content)
        {
            if (!CanLoadContent)
                return;
            DoLoadContent(content);
            foreach (var child in children.ToArray())
                child.LoadContent(content);
            // Set only after the whole subtree has loaded. If a load throws, the flag and
            // AfterLoadContent are skipped.
            isLoaded = true;
            AfterLoadContent();
        }

        public virtual void UnLoadContent()
        {
            foreach (var child in children.ToArray())
                child.UnLoadContent();
            // Clears the flag so Draw stops drawing. The ContentManager itself is left as it is.
            isLoaded = false;
        }

        public virtual void Update(GameTime gameTime)
        {
            // The transition advances before this widget and its children update.
            if (transition != null)
                transition.Update(gameTime);
            DoUpdate(gameTime);
            foreach (var child in children.ToArray())
                if (child.NeedUpdate)
                    child.Update(gameTime);
        }

        /// <summary>
        /// Draws this widget, then its visible children. Nothing is drawn before the content is loaded.
        /// </summary>
        public void Draw(SpriteBatch batch)
        {
            // With threaded loading, Draw can run before LoadContent ends; the flag keeps it from
            // drawing half-loaded content.
            if (!visible || !isLoaded)
                return;
            DoDraw(batch, Color);
            foreach (var child in children.ToArray())
                if (child.Visible)
                    child.Draw(batch);
        }

        public virtual void PostRender(SpriteBatch batch)
        {
        }

        /// <summary>
        /// Passes the input to this widget, then to the children that were visible before it: a
        /// child that a tap shows does not take that tap too.
        /// </summary>
        public virtual void HandleInput(TouchCollection touchState, List<GestureSample> gestures)
        {
            if (!visible)
                return;
            var receivers = children.FindAll(child => child.Visible);
            DoHandleInput(touchState, gestures);
            foreach (var child in receivers)
                child.HandleInput(touchState, gestures);
        }

        public void SetFocus()
        {
        }

        public void KillFocus()
        {
        }

        /// <summary>
        /// Shows the widget through the transition; at its end DoEnterWidget and DoAfterInTransition.
        /// </summary>
        public void ExecuteInTransition(Widget2Transition transition)
        {
            StartTransition(transition, false);
        }

        /// <summary>
        /// Runs the transition; at its end the widget is hidden and DoAfterOutTransition called.
        /// </summary>
        public void ExecuteOutTransition(Widget2Transition transition)
        {
            StartTransition(transition, true);
        }

        private void StartTransition(Widget2Transition value, bool isOut)
        {
            // Detaches from a replaced transition so its end no longer calls back here.
            if (transition != null)
                transition.OnTransitionEnd -= DoTransitionEnd;
            transition = value;
            outTransition = isOut;
            // An out transition also starts visible, so it is seen while it runs.
            visible = true;
            // Removing first keeps at most one subscription. The value must not be null.
            transition.OnTransitionEnd -= DoTransitionEnd;
            transition.OnTransitionEnd += DoTransitionEnd;
            // Subscribed before starting, so an end raised at once is not missed.
            transition.StartTransition();
        }

        private void DoTransitionEnd(object sender, EventArgs e)
        {
            // Cleared before the hooks run, so a hook may start the next transition.
            transition.OnTransitionEnd -= DoTransitionEnd;
            transition = null;
            if (outTransition)
            {
                // Hidden before the hooks run, so they see the widget as already gone.
                visible = false;
                DoAfterOutTransition();
                DoDoneWidget();
            }
            else
            {
                DoEnterWidget();
                DoAfterInTransition();
            }
        }

        #endregion

        #region Hooks

        protected virtual void DoLoadContent(ContentManager content)
        {
        }

        protected virtual void AfterLoadContent()
        {
        }

        protected virtual void DoUpdate(GameTime gameTime)
        {
        }

        protected virtual void DoDraw(SpriteBatch batch, Color color)
        {
        }

        protected virtual void DoHandleInput(TouchCollection touchState, List<GestureSample> gestures)
        {
        }

        protected internal virtual void DoAfterOutTransition()
        {
        }

        protected internal virtual void DoDoneWidget()
        {
        }

        protected internal virtual void DoEnterWidget()
        {
        }

        protected internal virtual void DoAfterInTransition()
        {
        }

        #endregion
    }
}
