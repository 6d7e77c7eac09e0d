using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Threading;
using LionOfNemea.Core.Interfaces;
using LionOfNemea.Core.Widgets;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace LionOfNemea.Tests
{
    /// <summary>
    /// Runs test scripts inside the program's own game loop, one after the other: each step of a
    /// script is one frame. One game serves all tests, as one game serves the program.
    /// </summary>
    public class TestGame : LionOfNemeaGame.MainLoop.MainLoop
    {
        /// <summary>
        /// A queued script. Done is set only after the game has run its last step and cleared its
        /// components.
        /// </summary>
        private class Script
        {
            public IEnumerator<object> Steps;
            public Exception Error;
            public readonly ManualResetEventSlim Done = new ManualResetEventSlim();
        }

        /// <summary>
        /// Tests hand scripts to the game thread through this queue. That, and the single shared
        /// game, is why parallel runs are turned off above.
        /// </summary>
        private static readonly ConcurrentQueue<Script> scripts = new ConcurrentQueue<Script>();
        private static readonly Lazy<TestGame> instance = new Lazy<TestGame>(StartGame);
        private Script current;
        private int frames;
        private int endFrame;

        /// <summary>
        /// The menu is not shown at the start: a script that needs it calls ShowMenu.
        /// </summary>
        protected override void BeginRun()
        {
        }

        private static TestGame StartGame()
        {
            TestGame game = null;
            using (var created = new ManualResetEventSlim())
            {
                // The game is built and run on its own background thread. created.Wait returns
                // once it is constructed, not once Run has started; queued scripts wait until
                // Update takes them.
                var thread = new Thread(() =>
                {
                    ZENNEFEN.Core.AdNetworks.LeadBolt.LeadboltAds.Initialize(new AndroidGameActivity(), "LionOfNemea.Tests");
                    game = new TestGame();
                    created.Set();
                    game.Run();
                });
                thread.IsBackground = true;
                thread.Start();
                created.Wait();
            }
            return game;
        }

        public static void Run(Func<TestGame, IEnumerable<object>> steps)
        {
            var game = instance.Value;
            var script = new Script { Steps = steps(game).GetEnumerator() };
            scripts.Enqueue(script);
            // Blocks the test for up to six minutes. A script error is rethrown here with its
            // original stack.
            if (!script.Done.Wait(TimeSpan.FromMinutes(6)))
                throw new TimeoutException("The script did not end");
            if (script.Error != null)
                ExceptionDispatchInfo.Capture(script.Error).Throw();
        }

        protected override void Update(GameTime gameTime)
        {
            if (current == null)
            {
                base.Update(gameTime);
                // Idle frames still update the game; frames counts from the frame that takes a
                // script.
                if (!scripts.TryDequeue(out current))
                    return;
                frames = 0;
            }
            try
            {
                base.Update(gameTime);
                // A script that yields forever fails after 20000 frames instead of hanging the
                // run.
                if (++frames > 20000)
                    throw new TimeoutException("The script took more than 20000 frames");
                if (current.Steps != null && current.Steps.MoveNext())
                    return;
            }
            catch (Exception e)
            {
                current.Error = e;
            }
            // What a script left loading on a thread ends before its managers go.
            if (current.Steps != null)
                endFrame = frames;
            current.Steps = null;
            foreach (var component in Components)
                if (component is WidgetManager && ((WidgetManager)component).InGameLoading && frames < endFrame + 600)
                    return;
            // Disposes over a copy, so a component that leaves Components while it is disposed
            // does not break the loop.
            foreach (var component in new List<IGameComponent>(Components))
                if (component is IDisposable)
                    ((IDisposable)component).Dispose();
            Components.Clear();
            // A script that failed in a game leaves it behind: the next one starts from the menu.
            typeof(LionOfNemeaGame.MainLoop.MainLoop).GetField("lionGame", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(this, null);
            // Set last, so that the test thread resumes only after the cleanup above.
            current.Done.Set();
            current = null;
        }

        /// <summary>
        /// A widget manager rooted at the program's content, as MultiGame creates it.
        /// </summary>
        public WidgetManager CreateManager()
        {
            return (WidgetManager)WidgetManager.CreateInstance(this, "Content");
        }

        /// <summary>
        /// Joins the manager to the game, which starts its loading, and waits until it is done.
        /// </summary>
        public IEnumerable<object> Start(WidgetManager manager)
        {
            Components.Add(manager);
            return UntilLoaded(manager);
        }

        public static IEnumerable<object> UntilLoaded(WidgetManager manager)
        {
            while (!manager.IsLoaded || manager.InGameLoading)
                yield return null;
        }

        public static void Tap(WidgetManager manager, float x, float y)
        {
            // A single tap at (x, y) with no raw touches, as the widgets see a real tap.
            var gesture = new GestureSample(GestureType.Tap, TimeSpan.Zero, new Vector2(x, y), Vector2.Zero, Vector2.Zero, Vector2.Zero);
            manager.HandleInput(new TouchCollection(new TouchLocation[0]), new List<GestureSample> { gesture });
        }

        public static GameTime Step(int milliseconds)
        {
            // Only the elapsed time is set: 1600 ms moves timers by 1.6 s, while total time stays
            // zero.
            return new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(milliseconds));
        }
    }
}
