/*
 * Checks the widget layer in three ways: the timer controller, transitions and animated texts are
 * driven by calling Update with hand-made steps; localisation is checked by switching the UI
 * culture; input, dialog showing, content loading and music run inside a TestGame. There each
 * scenario is an iterator that yields to let the game loop advance, then asserts on the state it
 * finds afterwards.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Threading;
using LionOfNemea.Core.Localization;
using LionOfNemea.Core.UI2;
using LionOfNemea.Core.Widgets;
using LionOfNemea.UI;
using LionOfNemea.UI.Menu;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Xunit;

namespace LionOfNemea.Tests
{
    public class WidgetFrameworkTests
    {
        #region Timers

        [Fact]
        public void TimerRunsOutOnceAndIsNotRunningAfterwards()
        {
            var timer = new TimerController();
            timer.AddTimer("round", TimeSpan.FromMilliseconds(300));
            // A timer that has not been started already reads as run out.
            Assert.True(timer.CheckTimer("round"));

            timer.StartTimer("round");
            timer.Update(TestGame.Step(200));
            // After 200 of 300 ms it is still running, with 100 ms left.
            Assert.False(timer.CheckTimer("round"));
            Assert.False(timer.CheckTimerState("round"));
            Assert.Equal(TimeSpan.FromMilliseconds(100), timer.TimerTimeLeft("round"));

            timer.Update(TestGame.Step(200));
            Assert.True(timer.CheckTimer("round"));
            Assert.True(timer.CheckTimerState("round"));
            // Reading the state flag once clears it, so the second read is false.
            Assert.False(timer.CheckTimerState("round"));

            timer.StartTimer("round", TimeSpan.FromMilliseconds(50));
            // A stopped timer reads as run out but never sets the state flag, even after more than
            // its 50 ms pass.
            timer.StopTimer("round");
            timer.Update(TestGame.Step(100));
            Assert.True(timer.CheckTimer("round"));
            Assert.False(timer.CheckTimerState("round"));

            timer.SetTimerState("round");
            // Reset clears a flag raised by Set even though it was never read.
            timer.ResetTimerState("round");
            Assert.False(timer.CheckTimerState("round"));
        }

        #endregion

        #region Transitions

        /// <summary>
        /// Records the order in which the transition hooks run; it has no manager or parent.
        /// </summary>
        private class Panel : Widget2
        {
            public List<string> Hooks = new List<string>();

            public Panel() : base(null, null) { }

            protected internal override void DoEnterWidget() { Hooks.Add("enter"); }
            protected internal override void DoAfterInTransition() { Hooks.Add("afterIn"); }
            protected internal override void DoAfterOutTransition() { Hooks.Add("afterOut"); }
        }

        [Fact]
        public void TransitionsEndWithTheirHooksAndTheWidgetShownOrHidden()
        {
            var panel = new Panel();
            // Executing an in-transition makes the hidden panel visible at once, before any
            // update.
            panel.Visible = false;
            panel.ExecuteInTransition(new Widget2FadeTransition { TransitionDirection = 1, TransitionTime = TimeSpan.FromMilliseconds(200) });
            Assert.True(panel.Visible);

            panel.Update(TestGame.Step(100));
            Assert.True(panel.InTransition);
            // Halfway through the 200 ms fade the alpha is about half of 255, and no hook has run
            // yet.
            Assert.InRange(panel.Color.A, 100, 155);
            Assert.Empty(panel.Hooks);

            panel.Update(TestGame.Step(150));
            // Once the time is past, the enter hook runs before the after-in hook, the transition
            // is removed and the colour is back to full white.
            Assert.Equal(new[] { "enter", "afterIn" }, panel.Hooks);
            Assert.Null(panel.Transition);
            Assert.True(panel.Visible);
            Assert.Equal(Color.White, panel.Color);

            panel.Hooks.Clear();
            var fadeOut = new Widget2FadeTransition { TransitionDirection = -1, TransitionTime = TimeSpan.FromMilliseconds(200) };
            panel.ExecuteOutTransition(fadeOut);
            panel.Update(TestGame.Step(250));
            // The out-transition raises only the after-out hook, hides the panel and leaves its
            // fade position at 0.
            Assert.Equal(new[] { "afterOut" }, panel.Hooks);
            Assert.False(panel.Visible);
            Assert.Equal(0f, fadeOut.TransitionPosition);

            // Without a time the transition ends at the first update.
            panel.Hooks.Clear();
            panel.ExecuteInTransition(new Widget2FadeTransition { TransitionDirection = 1 });
            panel.Update(TestGame.Step(16));
            Assert.Equal(new[] { "enter", "afterIn" }, panel.Hooks);
        }

        private class FadingWidget : Widget
        {
            public FadingWidget() : base(null, null) { }
        }

        [Fact]
        public void AWidgetFadesOutToNothingAndExitsOnce()
        {
            var widget = new FadingWidget();
            int exits = 0;
            widget.OnExitWidget += (s, e) => exits++;
            // Fading out over 200 ms and updating past it hides the widget and leaves its alpha at
            // 0.
            widget.FadeOutTransition(TimeSpan.FromMilliseconds(200));
            widget.Update(TestGame.Step(250));
            Assert.False(widget.Visible);
            Assert.Equal(0, widget.Color.A);

            widget.Visible = true;
            widget.ExitWidget(false, false, TimeSpan.Zero);
            // Two updates after a zero-time exit show that OnExitWidget is raised once, not on
            // each update.
            widget.Update(TestGame.Step(16));
            widget.Update(TestGame.Step(16));
            Assert.Equal(1, exits);
        }

        #endregion

        #region Texts

        [Fact]
        public void AnimatedValueCountsToTheSumOfBothCallsAndAbortJumpsThere()
        {
            var text = new SpriteFontText(null, null, "Gamebar/FontScore");
            int finished = 0;
            text.OnFinished += (s, e) => finished++;
            text.Text = "100";

            // Halfway through adding 50 over 400 ms the text shows 125.
            text.AnimateValue(50, TimeSpan.FromMilliseconds(400));
            text.Update(TestGame.Step(200));
            Assert.Equal("125", text.Text);
            // A second call while running aims at 100 + 50 + 30 = 180 from the shown 125, so 200
            // ms later the text reads 153 and the animation has not ended.
            text.AnimateValue(30, TimeSpan.FromMilliseconds(400));
            text.Update(TestGame.Step(200));
            Assert.True(text.InAnimation);
            Assert.Equal("153", text.Text);
            // Past the end the text settles on 180, and OnFinished is raised once for both calls.
            text.Update(TestGame.Step(300));
            Assert.Equal("180", text.Text);
            Assert.False(text.InAnimation);
            Assert.Equal(1, finished);

            text.AnimateValue(-180, TimeSpan.FromSeconds(1));
            text.Update(TestGame.Step(100));
            // Aborting jumps straight to the target 0 and also raises OnFinished.
            text.AbortAnimation();
            Assert.Equal("0", text.Text);
            Assert.False(text.InAnimation);
            Assert.Equal(2, finished);
        }

        [Fact]
        public void LanguageFallsBackToEnglishAndListEntriesTakeTheirArguments()
        {
            var culture = CultureInfo.CurrentUICulture;
            try
            {
                // French is expected to have no table, so textures, strings and list entries come
                // from English; the list entry takes its arguments, here 5,000.
                CultureInfo.CurrentUICulture = new CultureInfo("fr-FR");
                MultiLanguageSupport.Initialize();
                Assert.Equal("Gamebar/en/gamebar", MultiLanguageSupport.FormatLocalizedTexture("Gamebar", "gamebar"));
                Assert.Equal("Game over", MultiLanguageSupport.GetLocalizedString("status_gameover"));
                Assert.Contains("Wins up to 5,000 can be gambled.",
                    MultiLanguageSupport.GetLocalizedStringList("paytable_rules_text", new[] { "5,000", "10" }));

                // Austrian German uses the German table, checked through a format string with two
                // arguments.
                CultureInfo.CurrentUICulture = new CultureInfo("de-AT");
                MultiLanguageSupport.Initialize();
                Assert.Equal("Linie 3 zahlt 40", string.Format(MultiLanguageSupport.GetLocalizedString("linepays"), 3, 40));
            }
            finally
            {
                // The culture and the loaded tables are put back so later tests on this thread do
                // not inherit them.
                CultureInfo.CurrentUICulture = culture;
                MultiLanguageSupport.UnInitialize();
            }
        }

        #endregion

        #region Input

        private class Dialog : MenuDialog
        {
            public Dialog(WidgetManager manager) : base(manager, null)
            {
                textureName = "Menu/en/dlgbox_settings";
            }
        }

        [Fact]
        public void TapReachesTheFocusedDialogAndItsChildrenAndCloseGivesTheFocusBack()
        {
            TestGame.Run(TapOnDialog);
        }

        /// <summary>
        /// A button at 20,600 lies outside the dialog and another is the dialog's child; the tap
        /// points 400,270 and 30,610 land on these two buttons.
        /// </summary>
        private static IEnumerable<object> TapOnDialog(TestGame game)
        {
            var manager = game.CreateManager();
            manager.CreateContent("menu", "Content");
            var outside = new MenuButton(manager, null, "Gamebar/button");
            outside.TopLeft = new Vector2(20, 600);
            var dialog = new Dialog(manager);
            dialog.Visible = false;
            var inside = new MenuButton(manager, dialog, "Gamebar/button");
            inside.TopLeft = new Vector2(100, 100);
            int outsideClicks = 0, insideClicks = 0;
            outside.OnClick += (s, e) => outsideClicks++;
            inside.OnClick += (s, e) => insideClicks++;
            manager.AddWidget(outside);
            manager.AddWidget(dialog);
            manager.FocusWidget(outside);
            foreach (var step in game.Start(manager))
                yield return step;

            // Showing the dialog takes the focus from the outside button.
            dialog.Show();
            Assert.Same(dialog, manager.FocusedWidget);
            yield return null;

            TestGame.Tap(manager, 400, 270);
            Assert.Equal(1, insideClicks);
            yield return null;

            // A tap beside the dialog reaches the dialog, which closes, and not the button there.
            TestGame.Tap(manager, 30, 610);
            Assert.Equal(0, outsideClicks);
            Assert.Same(outside, manager.FocusedWidget);
            // The dialog is hidden only some updates after it closes, so the loop waits before
            // tapping again.
            while (dialog.Visible)
                yield return null;

            // With the dialog hidden, the same tap reaches the outside button, and a tap where the
            // dialog's button was no longer counts.
            TestGame.Tap(manager, 30, 610);
            yield return null;
            TestGame.Tap(manager, 400, 270);
            Assert.Equal(1, outsideClicks);
            Assert.Equal(1, insideClicks);
        }

        /// <summary>
        /// Loads its content only by hand and starts hidden; DoBeforeShow records the thread it
        /// runs on.
        /// </summary>
        private class LoadedByHand : Dialog
        {
            public readonly List<int> ShownOn = new List<int>();

            public LoadedByHand(WidgetManager manager) : base(manager)
            {
                ManualLoading = true;
                Visible = false;
            }

            protected override bool DoBeforeShow()
            {
                ShownOn.Add(Environment.CurrentManagedThreadId);
                return base.DoBeforeShow();
            }
        }

        [Fact]
        public void DialogsLoadedByHandShowOnTheGameLoopWhereEachIsAsked()
        {
            TestGame.Run(ShowLoadedByHand);
        }

        private static IEnumerable<object> ShowLoadedByHand(TestGame game)
        {
            int gameThread = Environment.CurrentManagedThreadId;
            var manager = game.CreateManager();
            manager.CreateContent("menu", "Content");
            var centred = new LoadedByHand(manager);
            var atPoint = new LoadedByHand(manager);
            manager.AddWidget(centred);
            manager.AddWidget(atPoint);
            foreach (var step in game.Start(manager))
                yield return step;
            // Loading by hand does not mark the dialog as loaded at once.
            centred.LoadContent(manager.ContentByName("menu"));
            Assert.False(centred.IsLoaded);

            // One dialog is asked to show around a point, the other centred; the loop waits up to
            // 600 yields for both to appear.
            atPoint.BeginShowEx(new Vector2(400, 300));
            centred.BeginShow();
            for (int i = 0; i < 600 && !(centred.Visible && atPoint.Visible); i++)
                yield return null;
            // Centred means around 640,360, the other is centred on 400,300, and each ran
            // DoBeforeShow exactly once, on the thread running the scenario.
            Assert.Equal(new Vector2(640 - centred.Width / 2, 360 - centred.Height / 2), centred.TopLeft);
            Assert.Equal(new Vector2(400 - atPoint.Width / 2, 300 - atPoint.Height / 2), atPoint.TopLeft);
            Assert.Equal(new[] { gameThread }, centred.ShownOn);
            Assert.Equal(new[] { gameThread }, atPoint.ShownOn);
        }

        [Fact]
        public void TapOnAGameBarButtonRaisesTheBarsButtonClick()
        {
            TestGame.Run(TapOnGameBar);
        }

        private static IEnumerable<object> TapOnGameBar(TestGame game)
        {
            var manager = game.CreateManager();
            var bar = new SlotGameBar(manager, null);
            var clicked = new List<SlotGameBarButton>();
            bar.OnButtonClick += (s, e) => clicked.Add(e.Button);
            manager.AddWidget(bar);
            manager.FocusWidget(bar);
            foreach (var step in game.Start(manager))
                yield return step;
            yield return null;

            // After one more pass the bar sits at 0,627; taps at x 1150 and 200 on its row map to
            // Start and Paytable, in that order.
            Assert.Equal(new Vector2(0, 627), bar.Position);
            TestGame.Tap(manager, 1150, 660);
            yield return null;
            TestGame.Tap(manager, 200, 660);
            Assert.Equal(new[] { SlotGameBarButton.Start, SlotGameBarButton.Paytable }, clicked);
        }

        #endregion

        #region Loading and sounds

        /// <summary>
        /// Logs the start and end of its load with a 300 ms pause between; the log is locked
        /// because the scenario reads it while the load runs.
        /// </summary>
        private class LoadProbe : Widget2
        {
            private readonly List<string> log;
            public readonly string Name;

            public LoadProbe(WidgetManager manager, List<string> log, string name) : base(manager, null)
            {
                this.log = log;
                Name = name;
            }

            protected override void DoLoadContent(ContentManager content)
            {
                lock (log)
                    log.Add(Name + " start");
                Thread.Sleep(300);
                lock (log)
                    log.Add(Name + " end");
            }
        }

        [Fact]
        public void AWidgetAddedWhileTheFirstLoadRunsLoadsAfterIt()
        {
            TestGame.Run(AddWhileLoading);
        }

        private static IEnumerable<object> AddWhileLoading(TestGame game)
        {
            var log = new List<string>();
            var manager = game.CreateManager();
            manager.AddWidget(new LoadProbe(manager, log, "first"));
            // Once the manager joins the game's components, the scenario waits up to 600 yields
            // until the first load has begun.
            game.Components.Add(manager);
            bool started = false;
            for (int i = 0; i < 600 && !started; i++)
            {
                yield return null;
                lock (log)
                    started = log.Contains("first start");
            }
            // The second widget is added while the first load sleeps; the expected log shows its
            // load starts only after the first one ends.
            manager.AddWidget(new LoadProbe(manager, log, "added"));
            foreach (var step in TestGame.UntilLoaded(manager))
                yield return step;
            Assert.Equal(new[] { "first start", "first end", "added start", "added end" }, log);
        }

        [Fact]
        public void TheMusicLoopAskedForWhileTheMusicIsOffPlaysOnceItIsOn()
        {
            TestGame.Run(MusicLoop);
        }

        private static IEnumerable<object> MusicLoop(TestGame game)
        {
            var manager = game.CreateManager();
            var sound = (SoundManager)manager.SoundManager;
            sound.LoadMusic(manager.ContentByName("default"), "Core/Sounds/musicloopwait");
            // The loop is requested while music is off, then music is turned on and one sound
            // update runs.
            sound.MusicOn = false;
            sound.PlayMusicLoop("musicloopwait");
            sound.MusicOn = true;
            sound.UpdateSoundObjects(TestGame.Step(16));
            // The playing instances are kept in a private field read here by reflection, so its
            // name and type must match SoundManager.
            var instances = (Dictionary<string, SoundEffectInstance>)typeof(SoundManager)
                .GetField("musicInstances", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(sound);
            Assert.Equal(SoundState.Playing, instances["musicloopwait"].State);
            manager.Dispose();
            // Yield break keeps the method an iterator that ends without yielding.
            yield break;
        }

        #endregion
    }
}
