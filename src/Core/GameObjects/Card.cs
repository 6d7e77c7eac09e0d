/*
 * Models the gamble's cards and draws them. CardFactory fills a deck with thirteen cards of each
 * CardType value, shuffles it in place with CasinoRNG and hands out copies of its order. The game
 * passes a list of cards to CardsWidget.UpdateCards for the row and a single card to
 * CardShowAnimation.Start to turn it up. Both widgets take their textures from the parent CardGame
 * and cut a frame out of a strip six frames wide, at the card's Frame index.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using LionOfNemea.Core.Animation;
using LionOfNemea.Core.Interfaces;
using LionOfNemea.Core.RNG;
using LionOfNemea.Core.SpriteBatchExt;
using LionOfNemea.Core.Widgets;

namespace LionOfNemea.Core.GameObjects
{
    /// <summary>
    /// A playing card of the gamble: Herz and Karo are red, Kreuz and Pick black.
    /// </summary>
    public class Card
    {
        public readonly CardType Type;

        public Card(CardType type)
        {
            Type = type;
        }

        public CardColor Color
        {
            // Herz and Karo give Rot; every other type gives Schwarz.
            get { return Type == CardType.Herz || Type == CardType.Karo ? CardColor.Rot : CardColor.Schwarz; }
        }

        /// <summary>
        /// The card's frame in the cards textures.
        /// </summary>
        public CardFrame Frame
        {
            // The cast uses the CardType's numeric value as the frame number, so the two enums
            // must list the card faces at the same values.
            get { return (CardFrame)Type; }
        }
    }

    /// <summary>
    /// A deck of 52 cards, 13 of each suit.
    /// </summary>
    public class CardFactory
    {
        private readonly List<Card> deck = new List<Card>();

        public CardFactory()
        {
            // Each enum value gets 13 identical cards, so the deck's size follows from how many
            // values CardType has.
            foreach (CardType type in Enum.GetValues(typeof(CardType)))
                for (int i = 0; i < 13; i++)
                    deck.Add(new Card(type));
        }

        public void Shuffle()
        {
            // Fisher–Yates shuffle: j is drawn from 0 to i inclusive, so a card may stay where it
            // is. The loop stops at 1 because the last remaining position has nothing to swap
            // with.
            for (int i = deck.Count - 1; i > 0; i--)
            {
                int j = CasinoRNG.GetNumber(0, i);
                var card = deck[i];
                deck[i] = deck[j];
                deck[j] = card;
            }
        }

        /// <summary>
        /// The deck in its order, as a new list for the game to take cards from.
        /// </summary>
        public List<Card> GetCards()
        {
            // This returns a copy, so the caller can remove cards without changing the deck or its
            // next shuffle.
            return new List<Card>(deck);
        }
    }

    /// <summary>
    /// The row of the last cards above the gamble's buttons, from the tiny cards texture; the first,
    /// the card to come, shows its back until ShowFirstCard.
    /// </summary>
    public class CardsWidget : Widget2
    {
        private static readonly Vector2 rowOffset = new Vector2(278, 160);
        private const int Spacing = 70;
        private readonly List<Card> cards = new List<Card>();
        private bool showCards;

        public bool ShowFirstCard;

        public CardsWidget(IWidgetManager manager, CardGame parent)
            : base(manager, parent)
        {
        }

        public void UpdateCards(List<Card> cards)
        {
            this.cards.Clear();
            this.cards.AddRange(cards);
        }

        public void ShowCards(bool value)
        {
            showCards = value;
            Visible = value;
        }

        protected override void DoDraw(SpriteBatch batch, Color color)
        {
            Texture2D texture = ((CardGame)Parent).textureCardTiny;
            if (!showCards || texture == null)
                return;
            int width = texture.Width / 6;
            SpriteBatchExtension.Begin(batch);
            try
            {
                for (int i = 0; i < cards.Count; i++)
                {
                    // Index 0 is the card to come, drawn as the DeckBlau back until ShowFirstCard
                    // is set. Card i sits i*70 pixels right of the row start, so the third card is
                    // at an x offset of 278+140=418.
                    var frame = (i == 0 && !ShowFirstCard) ? CardFrame.DeckBlau : cards[i].Frame;
                    batch.Draw(texture, Position + rowOffset + new Vector2(i * Spacing, 0),
                        new Rectangle((int)frame * width, 0, width, texture.Height), color);
                }
            }
            finally
            {
                batch.End();
            }
        }
    }

    /// <summary>
    /// Turns up the drawn card at its TopLeft.
    /// </summary>
    public class CardShowAnimation : Widget2
    {
        private readonly TimeBasedAnimation animation = new TimeBasedAnimation();
        private Card card;

        public CardShowAnimation(IWidgetManager manager, CardGame parent)
            : base(manager, parent)
        {
        }

        public void Start(Card card)
        {
            this.card = card;
            Visible = true;
            animation.Stop();
            animation.Start(TimeSpan.FromMilliseconds(250), 1);
        }

        protected override void DoUpdate(GameTime gameTime)
        {
            animation.Update(gameTime);
        }

        protected override void DoDraw(SpriteBatch batch, Color color)
        {
            Texture2D texture = ((CardGame)Parent).textureCard;
            if (card == null || texture == null)
                return;
            int width = texture.Width / 6;
            float turned = animation.Position;
            SpriteBatchExtension.Begin(batch);
            try
            {
                // Scaling by turned horizontally and shifting by (1-turned)/2 of a width keeps the
                // card's centre fixed: with a width of 100 and turned 0.5, the card is drawn 50
                // wide, starting 25 pixels in.
                batch.Draw(texture, Position + new Vector2(width * (1 - turned) / 2, 0), new Rectangle((int)card.Frame * width, 0, width, texture.Height),
                    color, 0f, Vector2.Zero, new Vector2(turned, 1f), SpriteEffects.None, 0f);
            }
            finally
            {
                batch.End();
            }
        }
    }
}
