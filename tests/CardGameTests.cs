/*
 * Tests the card gamble widget and its deck. Two scripts run a CardGame inside the shared TestGame
 * loop: one picks the colour of the card about to be drawn, and the other picks the other colour.
 * A plain test checks the deck that CardFactory deals. Both scripts use Started, which builds and
 * loads the widget and then hands it back through a callback, because an iterator cannot return
 * values to its caller. Timers move only when a script calls Update on the manager's
 * TimerController with a chosen step, so each delayed step is reached on purpose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using LionOfNemea.Core.GameObjects;
using LionOfNemea.Core.Widgets;
using Xunit;

namespace LionOfNemea.Tests
{
    public class CardGameTests
    {
        /// <summary>
        /// Reads the private nextCard field by reflection, so a test can pick the winning or losing
        /// colour before Select draws. Renaming that field breaks these tests at run time, not at
        /// compile time.
        /// </summary>
        private static CardColor NextColor(CardGame game)
        {
            var card = (Card)typeof(CardGame).GetField("nextCard", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game);
            return card.Color;
        }

        /// <summary>
        /// Only Rot is compared, so any colour that is not Rot maps to Rot. With two colours this
        /// always gives the opposite one.
        /// </summary>
        private static CardColor Other(CardColor color)
        {
            return color == CardColor.Rot ? CardColor.Schwarz : CardColor.Rot;
        }

        /// <summary>
        /// Each yield is one frame of the game loop, and the order matters. The widget is added and
        /// focused before the manager joins the game and loads. StartLoading runs only once the
        /// manager is loaded, and StartGame waits until the static IsLoading flag clears. One more
        /// frame passes after StartGame before ready receives the manager and widget.
        /// </summary>
        private static IEnumerable<object> Started(TestGame game, Action<WidgetManager, CardGame> ready)
        {
            var manager = game.CreateManager();
            var cardGame = new CardGame(manager, null);
            cardGame.TextureCards = "CardGame/cards";
            cardGame.TextureCardsTiny = "CardGame/cardstiny";
            cardGame.TextureButton = "CardGame/buttons";
            cardGame.TextureCardboard = "CardGame/board";
            cardGame.Visible = false;
            manager.AddWidget(cardGame);
            manager.FocusWidget(cardGame);
            foreach (var step in game.Start(manager))
                yield return step;
            cardGame.StartLoading();
            while (CardGame.IsLoading)
                yield return null;
            cardGame.StartGame(20);
            yield return null;
            ready(manager, cardGame);
        }

        [Fact]
        public void TheRightColourClimbsTheLadderAndTheNextRoundWaitsForItsTimer()
        {
            TestGame.Run(game => RightColour(game));
        }

        private static IEnumerable<object> RightColour(TestGame game)
        {
            WidgetManager manager = null;
            CardGame cardGame = null;
            // The callback copies the manager and widget out, because Started is an iterator and
            // cannot hand them back directly. Both locals stay null until the loop ends.
            foreach (var step in Started(game, (m, c) => { manager = m; cardGame = c; }))
                yield return step;
            Assert.Equal(20, cardGame.Einsatz);
            Assert.Equal(30, cardGame.Gewinn);
            Assert.True(cardGame.CanSelect);
            int won = 0;
            cardGame.OnWinRound += (s, e) => won++;

            // Picking the drawn card's colour wins. The stake of 20 becomes 30, the offered win
            // goes from 30 to 60, and 30 shows as Punkte. Selection then stays blocked, even
            // across a frame, until the timer runs.
            cardGame.Select(NextColor(cardGame));
            Assert.Equal(1, won);
            Assert.Equal(30, cardGame.Einsatz);
            Assert.Equal(60, cardGame.Gewinn);
            Assert.Equal(30, cardGame.Punkte);
            Assert.False(cardGame.CanSelect);
            yield return null;
            Assert.False(cardGame.CanSelect);

            ((TimerController)manager.Timer).Update(TestGame.Step(1600));
            // The 1600 ms timer step above brings the next round, and this frame lets the widget
            // see it before CanSelect and CanCollect are checked.
            yield return null;
            Assert.True(cardGame.CanSelect);
            Assert.True(cardGame.CanCollect);
        }

        [Fact]
        public void TheWrongColourLosesAllAndEndsAfterItsTimer()
        {
            TestGame.Run(game => WrongColour(game));
        }

        private static IEnumerable<object> WrongColour(TestGame game)
        {
            WidgetManager manager = null;
            CardGame cardGame = null;
            foreach (var step in Started(game, (m, c) => { manager = m; cardGame = c; }))
                yield return step;
            int lost = 0, afterLoose = 0;
            cardGame.OnLoose += (s, e) => lost++;
            cardGame.AfterLoose += (s, e) => afterLoose++;

            // Choosing the colour that is not drawn loses: the points drop to 0 and the game is
            // over with nothing to collect. OnLoose fires at once, while AfterLoose waits for a
            // timer.
            cardGame.Select(Other(NextColor(cardGame)));
            Assert.Equal(0, cardGame.Punkte);
            Assert.True(cardGame.GameOver);
            Assert.False(cardGame.CanCollect);
            Assert.Equal(1, lost);
            yield return null;
            Assert.Equal(0, afterLoose);

            ((TimerController)manager.Timer).Update(TestGame.Step(2600));
            // AfterLoose stayed at 0 across a plain frame and fires only after the 2600 ms timer
            // step.
            yield return null;
            Assert.Equal(1, afterLoose);
        }

        [Fact]
        public void TheDeckHoldsEachOfItsCardsOnce()
        {
            // Shuffling must keep the deck whole: 52 distinct cards, 13 of each CardType, with
            // Herz and Karo red and the rest black.
            var factory = new CardFactory();
            factory.Shuffle();
            var cards = factory.GetCards();
            Assert.Equal(52, cards.Distinct().Count());
            Assert.All(Enum.GetValues(typeof(CardType)).Cast<CardType>(), type => Assert.Equal(13, cards.Count(c => c.Type == type)));
            Assert.All(cards, c => Assert.Equal(c.Type == CardType.Herz || c.Type == CardType.Karo ? CardColor.Rot : CardColor.Schwarz, c.Color));

            // Cutting six cards from the returned list must leave the factory's deck at 52, so a
            // caller can use up its list without emptying the deck.
            cards.RemoveRange(0, 6);
            Assert.Equal(52, factory.GetCards().Count);
        }
    }
}
