/*
 * Tests the Slotmachine and the pay table screen on their own, outside the Lion game screen. Rig
 * builds a machine with its player and a dialog box on a fresh manager, loads it, and then moves
 * it forward by hand. Each Advance updates the manager's timers and the machine by the same game
 * time and records each new machine state, so a test can check the exact sequence a spin goes
 * through. SpinUntil repeats spins until one wins or loses as needed, which lets the tests meet a
 * random outcome without fixing the reels.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using LionOfNemea.Core.Localization;
using LionOfNemea.Core.Logic;
using LionOfNemea.Core.Widgets;
using LionOfNemea.GameScreens.Lion;
using LionOfNemea.Logic.Lion;
using LionOfNemea.Objects;
using LionOfNemea.Objects.Lion;
using LionOfNemea.Reels.Lion;
using LionOfNemea.UI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Xunit;

namespace LionOfNemea.Tests
{
    public class ReelsTests
    {
        /// <summary>
        /// A loaded Slotmachine with its player, driven by hand with game time.
        /// </summary>
        private class Rig
        {
            public WidgetManager Manager;
            public Slotmachine Slot;
            public Player Player;
            /// <summary>
            /// States holds the machine states in order, never the same one twice in a row.
            /// Finished counts OnFinished calls since the last Spin.
            /// </summary>
            public List<SlotMachineState> States = new List<SlotMachineState>();
            public int Finished;

            public IEnumerable<object> Setup(TestGame game, int lines)
            {
                // A bet of one per line and a million credits keep every spin covered, however
                // many are played.
                PlayerAccount.Instance.LineCount = lines;
                PlayerAccount.Instance.BetPerLine = 1;
                Manager = game.CreateManager();
                Player = new Player(Manager, null);
                Player.PlayerUI = new SlotGameBar(Manager, null);
                Player.UpdatePunkteKonto(1000000);
                Slot = new Slotmachine(Manager, null, new DialogBox(Manager, null));
                Slot.Player = Player;
                Slot.OnFinished += (s, e) => Finished++;
                foreach (var step in game.Start(Manager))
                    yield return step;
                // Initialize and LoadContent run only after the manager is loaded, since the
                // content comes from its default content. The short fade-in and a 20 ms step
                // complete before the first spin.
                Slot.Initialize();
                Slot.LoadContent(Manager.ContentByName("default"));
                Slot.FadeInTransition(TimeSpan.FromMilliseconds(10));
                Advance(20);
            }

            public void Advance(int milliseconds)
            {
                ((TimerController)Manager.Timer).Update(TestGame.Step(milliseconds));
                Slot.Update(TestGame.Step(milliseconds));
                // A state is added only when it differs from the last one recorded, so a state
                // that lasts many steps appears once.
                if (States.Count == 0 || States[States.Count - 1] != Slot.SlotState)
                    States.Add(Slot.SlotState);
            }

            /// <summary>
            /// Spins until the machine is ready again or shows its wins.
            /// </summary>
            public IEnumerable<object> Spin()
            {
                States.Clear();
                Finished = 0;
                Slot.Start();
                States.Add(Slot.SlotState);
                // At most 400 steps of 50 ms, 20 seconds of game time. Animation also ends the
                // loop, since a winning game shows its wins there instead of reaching Ready. While
                // the manager loads in game, the script yields frames without advancing.
                for (int i = 0; i < 400 && Slot.SlotState != SlotMachineState.Ready && Slot.SlotState != SlotMachineState.Animation; i++)
                {
                    Advance(50);
                    while (Manager.InGameLoading)
                        yield return null;
                }
            }

            /// <summary>
            /// Spins until a game wins, or does not.
            /// </summary>
            public IEnumerable<object> SpinUntil(bool win)
            {
                for (int i = 0; i < 100; i++)
                {
                    foreach (var step in Spin())
                        yield return step;
                    // A game that does not match has its win animation stopped, so the next Start
                    // begins from Ready.
                    if ((Slot.PayLines.WinCount > 0) == win)
                        yield break;
                    Slot.StopWinAnimation();
                }
                throw new Exception("No such game in 100 spins");
            }
        }

        [Fact]
        public void AGameRunsFromReadyThroughTheSpinBackToReadyAndFinishesOnce()
        {
            TestGame.Run(GameWithoutWin);
        }

        private static IEnumerable<object> GameWithoutWin(TestGame game)
        {
            var rig = new Rig();
            foreach (var step in rig.Setup(game, 5))
                yield return step;
            foreach (var step in rig.SpinUntil(false))
                yield return step;

            // Nudge is not part of the compared sequence, so its first entry is removed before the
            // check. The game must finish exactly once.
            rig.States.Remove(SlotMachineState.Nudge);
            Assert.Equal(new[] { SlotMachineState.Starting, SlotMachineState.Spinning, SlotMachineState.Finished, SlotMachineState.Ready }, rig.States);
            Assert.Equal(1, rig.Finished);
        }

        [Fact]
        public void TheReportedLineWinsAddUpToTheWinOfTheGame()
        {
            TestGame.Run(GameWithWin);
        }

        private static IEnumerable<object> GameWithWin(TestGame game)
        {
            var rig = new Rig();
            foreach (var step in rig.Setup(game, 20))
                yield return step;
            foreach (var step in rig.SpinUntil(true))
                yield return step;
            int pays = 0;
            bool looped = false;
            // Counting starts from the first line's pays, and each OnLineWin from here on adds its
            // pays. AfterWin ends the count, and the sum must equal the game's Gewinn.
            rig.Slot.OnLineWin += (s, e) => pays += e.Pays;
            rig.Slot.AfterWin += (s, e) => looped = true;
            var lines = rig.Slot.PayLines.Lines;
            pays = lines[0].Pays;

            // Up to 2000 steps of 100 ms, 200 seconds of game time, for the win animation to come
            // round.
            for (int i = 0; i < 2000 && !looped; i++)
                rig.Advance(100);
            Assert.True(looped);
            Assert.Equal(rig.Slot.PayLines.Gewinn, pays);

            // Drawing once with a real SpriteBatch checks that the machine draws in this state
            // without throwing. Stopping the animation then returns it to Ready.
            using (var batch = new SpriteBatch(game.GraphicsDevice))
                rig.Slot.Draw(batch);
            rig.Slot.StopWinAnimation();
            Assert.Equal(SlotMachineState.Ready, rig.Slot.SlotState);
        }

        [Fact]
        public void StopLandsAllReelsAtOnce()
        {
            TestGame.Run(StopSpin);
        }

        private static IEnumerable<object> StopSpin(TestGame game)
        {
            var rig = new Rig();
            foreach (var step in rig.Setup(game, 5))
                yield return step;
            rig.Slot.Start();
            // Takes 20 ms steps until Spinning, when no reel has stopped yet. Stop then lands all
            // of them within a single 20 ms step.
            while (rig.Slot.SlotState != SlotMachineState.Spinning)
                rig.Advance(20);
            Assert.All(rig.Slot.SlotLines, line => Assert.False(line.Stopped));

            rig.Slot.Stop();
            rig.Advance(20);
            Assert.All(rig.Slot.SlotLines, line => Assert.True(line.Stopped));
        }

        [Fact]
        public void ATapOnTheLineSelectorChangesTheLinesOfMachineAndAccount()
        {
            TestGame.Run(SelectLines);
        }

        private static IEnumerable<object> SelectLines(TestGame game)
        {
            var rig = new Rig();
            foreach (var step in rig.Setup(game, 5))
                yield return step;
            Assert.Equal(5, rig.Slot.LineCount);

            // A tap at (70, 300) on the line selector steps from 5 to 10 lines. The change reaches
            // the paylines, the account, the player's logic and the stake on the bar, which is 10
            // × the bet per line.
            var tap = new GestureSample(GestureType.Tap, TimeSpan.Zero, new Vector2(70, 300), Vector2.Zero, Vector2.Zero, Vector2.Zero);
            rig.Slot.HandleInput(new TouchCollection(new TouchLocation[0]), new List<GestureSample> { tap });
            Assert.Equal(10, rig.Slot.LineCount);
            Assert.Equal(10, rig.Slot.PayLines.LineCount);
            Assert.Equal(10, PlayerAccount.Instance.LineCount);
            Assert.Equal(10, rig.Player.Logic.LineCount);
            Assert.Equal(10 * rig.Player.Logic.EinsatzLinie, rig.Player.PlayerUI.Einsatz);
            // The script ends only after the loading that the change started has finished.
            while (rig.Manager.InGameLoading)
                yield return null;
        }

        [Fact]
        public void ThePayTableShowsTheOddsTimesTheBet()
        {
            TestGame.Run(PayTable);
        }

        private static IEnumerable<object> PayTable(TestGame game)
        {
            PlayerAccount.Instance.LineCount = 15;
            PlayerAccount.Instance.BetPerLine = 3;
            var manager = game.CreateManager();
            var player = new Player(manager, null);
            var screen = new PayTableScreen(manager, null, player.Logic);
            screen.Visible = false;
            manager.AddWidget(screen);
            foreach (var step in game.Start(manager))
                yield return step;
            screen.StartLoading();
            while (PayTableScreen.IsLoading)
                yield return null;

            screen.ShowPayTable(false);
            // Reads the private text grid by reflection. Rows are the nine symbols from
            // PayTableHelper, and columns are 5, 4 and 3 of a kind, with b = 0 giving 5. Each
            // entry must be the payout from OddsTable for 15 and 45 (the 15 lines and 15 × 3),
            // formatted with the pay table font.
            var text = (string[,])typeof(PayTableScreen).GetField("text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(screen);
            var font = manager.ContentByName("paytable").Load<SpriteFont>("Lion/Fonts/PaytableScoreFont");
            for (int a = 0; a < 9; a++)
                for (int b = 0; b < 3; b++)
                {
                    int pays = OddsTable.GetPayout(PayTableHelper.GetSlotSymbol(a), 5 - b, 15, 45);
                    Assert.Equal(MultiLanguageSupport.FormatNumber(pays, font, "N0"), text[a, b]);
                }
            // One fixed value pins the formula: for the first symbol, three of a kind shows 150.
            Assert.Equal("150", text[0, 2]);
            yield return null;
        }
    }
}
