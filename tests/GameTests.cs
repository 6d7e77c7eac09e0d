/*
 * Drives the whole Lion game as a player would, inside the shared TestGame loop. EnterGame fills
 * the account, opens the menu and taps the game's button. Each test then clicks the game bar at
 * fixed screen points and runs the game forward with Until, before leaving through Leave. Until
 * updates the game's own WidgetManager in 100 ms steps many times a frame, so spins, wins and free
 * games pass quickly, and it counts only frames without progress toward its limit. Leave pushes an
 * Escape press and release into SDL's queue, so the back key takes the same input path as a real
 * keyboard.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using LionOfNemea.Core.Logic;
using LionOfNemea.Core.Widgets;
using LionOfNemea.GameScreens.Lion;
using Xunit;

namespace LionOfNemea.Tests
{
    public class GameTests
    {
        #region Helpers

        /// <summary>
        /// Screen and Manager read LionGame afresh on each call, because leaving a game sets
        /// LionGame to null and the harness clears it between scripts. Caching either across Leave
        /// would keep a stale screen.
        /// </summary>
        private static LionGameScreen Screen(TestGame game)
        {
            return game.LionGame.Screen;
        }

        private static WidgetManager Manager(TestGame game)
        {
            return (WidgetManager)game.LionGame.Manager;
        }

        /// <summary>
        /// Shows the menu and starts the Lion game with a click on its button.
        /// </summary>
        private static IEnumerable<object> EnterGame(TestGame game)
        {
            // These are set before the menu exists, so the game starts with 20 lines at a bet of
            // 1. That makes 20 per spin, which 100000 credits cover for any test length.
            PlayerAccount.Instance.Credits = 100000;
            PlayerAccount.Instance.LineCount = 20;
            PlayerAccount.Instance.BetPerLine = 1;
            game.ShowMenu();
            var menu = (WidgetManager)game.Menu;
            foreach (var step in TestGame.UntilLoaded(menu))
                yield return step;
            // The tap at (264, 135) creates LionGame at once, but the switch away from the menu
            // can take up to 600 frames.
            TestGame.Tap(menu, 264, 135);
            Assert.NotNull(game.LionGame);
            // Waits until the menu is gone and the screen is active. After 600 frames it gives up
            // quietly and leaves the test's own asserts to fail.
            for (int i = 0; i < 600 && (game.Menu != null || !Screen(game).IsActive); i++)
                yield return null;
        }

        /// <summary>
        /// Runs the game fast, two seconds of game time a frame, until the condition holds. It fails when
        /// the game stands still for 2500 frames: a run of free games, however long, moves on with each game.
        /// </summary>
        private static IEnumerable<object> Until(TestGame game, Func<bool> condition)
        {
            // Progress pairs the screen state with the feature count, and a change in either
            // resets i to 0. A run of free games changes the count each game and never reaches the
            // limit, while a stuck game fails after 2500 frames without change.
            var progress = Progress(game);
            for (int i = 0; i < 2500 && !condition(); i++)
            {
                // Up to 20 updates of 100 ms, two seconds of game time, run in each frame. The
                // inner loop stops while the manager loads content in game, leaving that to the
                // frames. It also stops as soon as the condition holds, so the game is not run
                // past the state the caller waits for.
                for (int k = 0; k < 20 && !Manager(game).InGameLoading && !condition(); k++)
                    Manager(game).Update(TestGame.Step(100));
                yield return null;
                if (Progress(game) != progress)
                {
                    progress = Progress(game);
                    i = 0;
                }
            }
            // Fails here when the 2500 frames without progress ran out before the condition held.
            Assert.True(condition());
        }

        private static (GameState, int) Progress(TestGame game)
        {
            return (Screen(game).State, Screen(game).Slotmachine.FeatureCount);
        }

        /// <summary>
        /// Leaves the game with the back key, as a player would.
        /// </summary>
        private static IEnumerable<object> Leave(TestGame game)
        {
            // The key stays down until the menu appears, for at most 600 frames. It is then
            // released, and one more frame passes before the next step.
            PushEscape(true);
            for (int i = 0; i < 600 && game.Menu == null; i++)
                yield return null;
            PushEscape(false);
            yield return null;
        }

        private static void Click(TestGame game, float x, float y)
        {
            TestGame.Tap(Manager(game), x, y);
        }

        /// <summary>
        /// Screen points on the game bar: Bar is the y of its buttons, and Start, Left and Paytable
        /// are the x of the buttons these tests click.
        /// </summary>
        private const float Bar = 660, Start = 1150, Left = 60, Paytable = 210;

        #endregion

        [Fact]
        public void TheMenuStartsTheLionGame()
        {
            TestGame.Run(game => Menu(game));
        }

        private static IEnumerable<object> Menu(TestGame game)
        {
            foreach (var step in EnterGame(game))
                yield return step;
            Assert.Null(game.Menu);
            Assert.True(Screen(game).Visible);
            Assert.Equal(GameState.Normal, Screen(game).State);
            Assert.Equal(20, Screen(game).Slotmachine.LineCount);
            foreach (var step in Leave(game))
                yield return step;
        }

        [Fact]
        public void StartTakesTheBetAndTheGameEndsReadyForTheNext()
        {
            TestGame.Run(game => Spin(game));
        }

        private static IEnumerable<object> Spin(TestGame game)
        {
            foreach (var step in EnterGame(game))
                yield return step;
            var logic = Screen(game).Player.Logic;
            int credits = logic.PunkteKonto;
            // Starting a spin takes the stake at once: 20 lines at 1 each lower the credits by 20
            // before any reel moves.
            Click(game, Start, Bar);
            Assert.Equal(GameState.GameStarted, Screen(game).State);
            Assert.Equal(credits - 20, logic.PunkteKonto);

            // A spin may end in Choose, holding a win to collect or gamble, and one more Start
            // click books it. It may also start the feature, so FeatureStart is accepted as well
            // as Normal.
            foreach (var step in Until(game, () => Screen(game).State != GameState.GameStarted))
                yield return step;
            if (Screen(game).State == GameState.Choose)
                Click(game, Start, Bar);
            if (Screen(game).State != GameState.FeatureStart)
                Assert.Equal(GameState.Normal, Screen(game).State);
            foreach (var step in Leave(game))
                yield return step;
        }

        [Fact]
        public void CollectBooksTheWinAndGambleOpensTheCardGame()
        {
            TestGame.Run(game => Collect(game));
        }

        private static IEnumerable<object> Collect(TestGame game)
        {
            foreach (var step in EnterGame(game))
                yield return step;
            var logic = Screen(game).Player.Logic;
            // The first pass collects a win with Start and the second gambles one with Left.
            // Before that, each pass plays up to 300 games until the screen waits in Choose with a
            // win that may still be gambled.
            for (int i = 0; i < 2; i++)
            {
                for (int games = 0; games < 300 && (Screen(game).State != GameState.Choose || !Screen(game).Player.CanGamble); games++)
                {
                    var state = Screen(game).State;
                    // Normal and Choose take a Start click for the next game. In other states the
                    // test taps the screen centre, but only while the dialog box is not in
                    // transition.
                    if (state == GameState.Normal || state == GameState.Choose)
                        Click(game, Start, Bar);
                    else if (!Screen(game).DialogBox.InTransition)
                        Click(game, 640, 300);
                    yield return null;
                    // Waits out the spin and the feature start animation, so the loop test sees
                    // the state the game settles in.
                    foreach (var step in Until(game, () => Screen(game).State != GameState.GameStarted && Screen(game).State != GameState.FeatureStartAnimation))
                        yield return step;
                }
                int credits = logic.PunkteKonto, win = logic.PunkteGewinn;
                Assert.True(win > 0);
                if (i == 0)
                {
                    Click(game, Start, Bar);
                    // Collecting moves the whole win onto the credits and clears it: PunkteKonto
                    // grows by exactly the PunkteGewinn read before the click.
                    Assert.Equal(credits + win, logic.PunkteKonto);
                    Assert.Equal(0, logic.PunkteGewinn);
                    Assert.Equal(GameState.Normal, Screen(game).State);
                    continue;
                }
                Click(game, Left, Bar);
                foreach (var step in Until(game, () => Screen(game).State == GameState.GambleCards))
                    yield return step;
                Assert.True(Screen(game).CardGame.Visible);
                // The card game opens with the whole collected win as its stake.
                Assert.Equal(win, Screen(game).CardGame.Einsatz);
            }
            foreach (var step in Leave(game))
                yield return step;
        }

        [Fact]
        public void PaytableOpensAndCloses()
        {
            TestGame.Run(game => PayTable(game));
        }

        private static IEnumerable<object> PayTable(TestGame game)
        {
            foreach (var step in EnterGame(game))
                yield return step;
            Click(game, Paytable, Bar);
            // One frame passes after the pay table opens, then the second click closes it and
            // returns at once to Normal.
            foreach (var step in Until(game, () => Screen(game).State == GameState.PayTable))
                yield return step;
            yield return null;
            Click(game, Paytable, Bar);
            Assert.Equal(GameState.Normal, Screen(game).State);
            foreach (var step in Leave(game))
                yield return step;
        }

        [Fact]
        public void ScattersStartTheFeatureAndFreeGamesTakeNoBet()
        {
            TestGame.Run(game => Feature(game));
        }

        private static IEnumerable<object> Feature(TestGame game)
        {
            foreach (var step in EnterGame(game))
                yield return step;
            Click(game, Left, Bar);
            // Until waits both for FeatureStart and for its dialog to finish its transition,
            // because the tap that follows closes that dialog.
            foreach (var step in Until(game, () => Screen(game).State == GameState.FeatureStart && !Screen(game).DialogBox.InTransition))
                yield return step;
            var logic = Screen(game).Player.Logic;
            int credits = logic.PunkteKonto;

            Click(game, 640, 300);
            // Runs until the feature is on and its count is below FreeGames - 1. By then the
            // credits must equal those before the feature, since free games take no bet, and the
            // free games left must lie between 1 and FreeGames - 2.
            foreach (var step in Until(game, () => Screen(game).Slotmachine.Feature && Screen(game).Slotmachine.FeatureCount < LionGameScreen.FreeGames - 1))
                yield return step;
            Assert.True(Screen(game).Slotmachine.Feature);
            Assert.Equal(credits, logic.PunkteKonto);
            Assert.InRange(logic.Freispiele, 1, LionGameScreen.FreeGames - 2);
            foreach (var step in Leave(game))
                yield return step;
        }

        #region Escape

        /// <summary>
        /// Binds SDL_PushEvent from the native SDL2 library under this file name, so the escape
        /// tests run only where that library loads by that name.
        /// </summary>
        [DllImport("libSDL2-2.0.so.0")]
        private static extern int SDL_PushEvent(byte[] sdlEvent);

        /// <summary>
        /// Puts a key press or release of Escape into SDL's queue, as the keyboard would.
        /// </summary>
        private static void PushEscape(bool down)
        {
            // The 56 bytes hold one SDL event record. The value at offset 0 differs for press and
            // release, offset 12 holds the pressed state as 1 or 0, and offsets 16 and 20 hold the
            // key's codes.
            var sdlEvent = new byte[56];
            BitConverter.GetBytes(down ? 0x300 : 0x301).CopyTo(sdlEvent, 0);
            sdlEvent[12] = (byte)(down ? 1 : 0);
            BitConverter.GetBytes(41).CopyTo(sdlEvent, 16);
            BitConverter.GetBytes(27).CopyTo(sdlEvent, 20);
            SDL_PushEvent(sdlEvent);
        }

        [Fact]
        public void EscapeLeavesTheGameToTheMenu()
        {
            TestGame.Run(game => Escape(game));
        }

        /// <summary>
        /// After leaving, the menu is back and LionGame is null, so the game is torn down and not
        /// just hidden.
        /// </summary>
        private static IEnumerable<object> Escape(TestGame game)
        {
            foreach (var step in EnterGame(game))
                yield return step;
            foreach (var step in Leave(game))
                yield return step;
            Assert.NotNull(game.Menu);
            Assert.Null(game.LionGame);
        }

        #endregion
    }
}
