/*
 * Keeps the game's widgets in the order they were added, together with named ContentManagers.
 * LoadContent hands the widgets added so far to one thread-pool job. Update polls that job's done
 * flag, rethrows its error on the game thread and raises OnLoadingComplete once. Until then no
 * input is read and nothing is drawn. Touch input, with the mouse standing in for a finger, goes
 * only to visible widgets that have the focus. Every loop works on a locked snapshot of the list,
 * so widgets can be added or removed while a loop runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using LionOfNemea.Core.Interfaces;
using LionOfNemea.Core.SpriteBatchExt;

namespace LionOfNemea.Core.Widgets
{
    /// <summary>
    /// Holds the widgets of one game: loads them (the first ones together on a thread), updates
    /// them with the timers, the blink state and the sounds, passes the touch input to the focused
    /// widget and its children, and draws them in the order they were added.
    /// </summary>
    public class WidgetManager : DrawableGameComponent, IWidgetManager
    {
        #region Fields

        /// <summary>
        /// The constructor roots this content at contentRoot; a widget whose ContentName is
        /// "default" loads from it.
        /// </summary>
        public const string DefaultContent = "default";

        private readonly List<IWidget> widgets = new List<IWidget>();
        /// <summary>
        /// Locked on each access because the loading thread reads it through LoadWidget while the
        /// game thread may add to it.
        /// </summary>
        private readonly Dictionary<string, ContentManager> contents = new Dictionary<string, ContentManager>();
        private readonly TimerController timer = new TimerController();
        private readonly BlinkState blinkState = new BlinkState();
        private readonly SoundManager soundManager = new SoundManager();
        private readonly Rectangle screenRect = new Rectangle(0, 0, SpriteBatchExtension.ScreenWidth, SpriteBatchExtension.ScreenHeight);
        private SpriteBatch spriteBatch;
        private IWidget focusedWidget;
        private bool loadingStarted;
        /// <summary>
        /// Written by the pool thread and read by Update. loadingError is assigned before this
        /// volatile write, so it can be read once this is seen true.
        /// </summary>
        private volatile bool loadingDone;
        /// <summary>
        /// Set only on the game thread, after loadingDone is seen; it gates Draw, the input and the
        /// one-time OnLoadingComplete.
        /// </summary>
        private bool loadingComplete;
        private Exception loadingError;
        private volatile bool inGameLoading;
        /// <summary>
        /// In pixels. A press at (100,100) released at (130,120) moved about 36.1, so it becomes a
        /// Tap; at (100,150) it moved 50, so it becomes a Flick.
        /// </summary>
        private const float FlickDistance = 40f;
        private MouseState lastMouse;
        private Vector2 pressPosition;

        #endregion

        #region Properties

        public event EventHandler OnLoadingThread;
        public event EventHandler OnLoadingComplete;
        public event EventHandler OnExitGame;

        public ISoundManager SoundManager { get { return soundManager; } }
        public ITimerController Timer { get { return timer; } }
        public IBlinkState BlinkState { get { return blinkState; } }
        public Rectangle ScreenRect { get { return screenRect; } }
        public IWidget FocusedWidget { get { return focusedWidget; } }

        public bool IsTrial { get; set; }
        public bool TrailLimitFlag { get; set; }
        public bool IsLowMemoryDevice { get { return false; } }
        public bool IgnoreLowMemory { get; set; }

        public bool InGameLoading
        {
            get { return inGameLoading; }
            set { inGameLoading = value; }
        }

        /// <summary>
        /// True once the widgets added before the first load are loaded.
        /// </summary>
        public bool IsLoaded { get { return loadingComplete; } }

        #endregion

        #region Methods

        protected WidgetManager(Game game, string contentRoot)
            : base(game)
        {
            CreateContent(DefaultContent, contentRoot);
            TouchPanel.EnabledGestures = GestureType.Tap | GestureType.Flick;
        }

        /// <summary>
        /// Creates a new manager whose "default" content is rooted at contentRoot.
        /// </summary>
        public static IWidgetManager CreateInstance(Game game, string contentRoot)
        {
            return new WidgetManager(game, contentRoot);
        }

        /// <summary>
        /// An existing name keeps its manager, and the new root is ignored.
        /// </summary>
        public void CreateContent(string name, string root)
        {
            lock (contents)
                if (!contents.ContainsKey(name))
                    contents[name] = new ContentManager(Game.Services, root);
        }

        /// <summary>
        /// Returns null for a name that CreateContent never added.
        /// </summary>
        public ContentManager ContentByName(string name)
        {
            lock (contents)
            {
                ContentManager content;
                contents.TryGetValue(name, out content);
                return content;
            }
        }

        /// <summary>
        /// Adds the widget. A widget added after the first load is loaded at once.
        /// </summary>
        public void AddWidget(IWidget widget)
        {
            // A second add of the same widget does nothing. Initialize and loading run outside the
            // lock.
            lock (widgets)
            {
                if (widgets.Contains(widget))
                    return;
                widgets.Add(widget);
            }
            widget.Initialize();
            // Widgets added before LoadContent are in the loading thread's snapshot. Widgets added
            // later are loaded here, on the calling thread.
            if (loadingStarted)
                LoadWidget(widget);
            widget.AddedToManager();
        }

        /// <summary>
        /// Removing a widget does not unload its content.
        /// </summary>
        public void RemoveWidget(IWidget widget)
        {
            bool removed;
            lock (widgets)
                removed = widgets.Remove(widget);
            if (!removed)
                return;
            if (focusedWidget == widget)
                focusedWidget = null;
            widget.RemovedFromManager();
        }

        public void FocusWidget(IWidget widget)
        {
            // Repeating the current focus does nothing. The old widget loses focus before the new
            // one gets it, and null only clears the focus.
            if (focusedWidget == widget)
                return;
            if (focusedWidget != null)
                focusedWidget.KillFocus();
            focusedWidget = widget;
            if (widget != null)
                widget.SetFocus();
        }

        public void ExitGame()
        {
            if (OnExitGame != null)
                OnExitGame(this, EventArgs.Empty);
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            // Set before the snapshot is taken, so AddWidget loads any widget added from here on
            // itself.
            loadingStarted = true;
            // Keeps Update from reading input until the first load is done.
            InGameLoading = true;
            IWidget[] pending = Widgets;
            // Errors are caught here and rethrown by Update. loadingDone is set even after an
            // error, so the game thread is never left waiting.
            ThreadPool.QueueUserWorkItem(delegate
            {
                try
                {
                    if (OnLoadingThread != null)
                        OnLoadingThread(this, EventArgs.Empty);
                    foreach (var widget in pending)
                        LoadWidget(widget);
                }
                catch (Exception e)
                {
                    loadingError = e;
                }
                loadingDone = true;
            });
        }

        public override void Update(GameTime gameTime)
        {
            // Timers, blinking and sounds advance every frame, even while the first load runs.
            timer.Update(gameTime);
            blinkState.Update(gameTime);
            soundManager.UpdateSoundObjects(gameTime);

            if (!loadingComplete)
            {
                // While the job runs, Update stops here: no widget is updated yet.
                if (!loadingDone)
                    return;
                if (loadingError != null)
                    throw new ContentLoadException("Loading the widgets failed", loadingError);
                loadingComplete = true;
                // Other code can set InGameLoading again later, and that also stops input.
                InGameLoading = false;
                if (OnLoadingComplete != null)
                    OnLoadingComplete(this, EventArgs.Empty);
            }

            if (!InGameLoading)
            {
                var gestures = new List<GestureSample>();
                // Drains the whole gesture queue each frame. MouseTouch may add one more gesture
                // to this list.
                while (TouchPanel.IsGestureAvailable)
                    gestures.Add(TouchPanel.ReadGesture());
                HandleInput(MouseTouch(TouchPanel.GetState(), gestures, gameTime), gestures);
            }

            foreach (var widget in Widgets)
                if (widget.NeedUpdate)
                    widget.Update(gameTime);
        }

        /// <summary>
        /// Gives the input to each visible widget that has the focus (the focused one and its children).
        /// </summary>
        public void HandleInput(TouchCollection touchState, List<GestureSample> gestures)
        {
            // A Widget2 has the focus when it or one of its ancestors is the focused widget. The
            // snapshot protects against handlers that change focus or the list.
            foreach (var widget in Widgets.Where(w => w.Visible && w.HasFocus).ToArray())
                widget.HandleInput(touchState, gestures);
        }

        public override void Draw(GameTime gameTime)
        {
            if (!loadingComplete)
                return;
            var visible = Widgets.Where(w => w.Visible).ToArray();
            // Every Draw runs before any PostRender, so post-render output lies above all widgets.
            foreach (var widget in visible)
                widget.Draw(spriteBatch);
            foreach (var widget in visible)
                widget.PostRender(spriteBatch);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                soundManager.Dispose();
                // Unloads every named content once. Widgets are not unloaded one by one.
                lock (contents)
                {
                    foreach (var content in contents.Values)
                        content.Unload();
                    contents.Clear();
                }
                if (spriteBatch != null)
                    spriteBatch.Dispose();
                spriteBatch = null;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The mouse as a finger where the platform does not make it one (TouchPanel.EnableMouseTouchPoint
        /// and EnableMouseGestures): the left button is a touch, its release a Tap, or a Flick when it moved.
        /// </summary>
        private TouchCollection MouseTouch(TouchCollection touches, List<GestureSample> gestures, GameTime gameTime)
        {
            MouseState mouse = Mouse.GetState();
            bool down = mouse.LeftButton == ButtonState.Pressed, wasDown = lastMouse.LeftButton == ButtonState.Pressed;
            var position = new Vector2(mouse.X, mouse.Y);
            // Stored before the early return so the press and release edges stay correct on every
            // frame.
            lastMouse = mouse;
            // Real touches take precedence. The mouse only acts when EnableMouseTouchPoint is set
            // and the button is down now or was down in the last frame.
            if (touches.Count > 0 || !TouchPanel.EnableMouseTouchPoint || !(down || wasDown))
                return touches;
            if (down && !wasDown)
                pressPosition = position;
            // A gesture is made only on the release frame and only when the touch panel gave none.
            // A Tap holds the release position, and a Flick holds the movement in its delta.
            if (!down && TouchPanel.EnableMouseGestures && gestures.Count == 0)
            {
                Vector2 delta = position - pressPosition;
                gestures.Add(delta.Length() < FlickDistance
                    ? new GestureSample(GestureType.Tap, gameTime.TotalGameTime, position, Vector2.Zero, Vector2.Zero, Vector2.Zero)
                    : new GestureSample(GestureType.Flick, gameTime.TotalGameTime, Vector2.Zero, Vector2.Zero, delta, Vector2.Zero));
            }
            // The pointer has id 0: Pressed on the first frame, Moved while held, Released on the
            // frame it is let go.
            var state = down ? (wasDown ? TouchLocationState.Moved : TouchLocationState.Pressed) : TouchLocationState.Released;
            return new TouchCollection(new[] { new TouchLocation(0, state, position) });
        }

        private IWidget[] Widgets
        {
            get
            {
                // A copy, so callers can iterate while widgets are added or removed on other
                // threads.
                lock (widgets)
                    return widgets.ToArray();
            }
        }

        /// <summary>
        /// Loads a widget from its named content, unless it loads itself (ManualLoading). A ContentManager
        /// loads for one thread at a time: the loading thread and a widget added meanwhile share it.
        /// </summary>
        private void LoadWidget(IWidget widget)
        {
            var widget1 = widget as Widget;
            var widget2 = widget as Widget2;
            // Both widget kinds are checked for ManualLoading; any other IWidget is always loaded.
            if ((widget1 != null && widget1.ManualLoading) || (widget2 != null && widget2.ManualLoading))
                return;
            // ContentName must name a content made by CreateContent, because locking a null
            // reference throws.
            ContentManager content = ContentByName(widget.ContentName);
            lock (content)
                widget.LoadContent(content);
        }

        #endregion
    }
}
