using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Numerics;

namespace Torrarex.CardLogic
{
    public class Pile
    {
        // When set, classic deals use FreecellRandom.GetSimpleDebugDeal().
        public static bool DebugDisableShuffle;

        // Bottom card first.
        private readonly List<Card> _cards = new List<Card>();

        public string Name { get; private set; }

        public string Type { get; private set; }

        public Pile(string name, string type)
        {
            Name = name;
            Type = type;
        }

        #region Cards

        public int Count
        {
            get { return _cards.Count; }
        }

        public bool Empty
        {
            get { return _cards.Count == 0; }
        }

        public Card Top
        {
            get { return NthFromTop(1); }
        }

        // 1 is the top card; null past the bottom.
        public Card NthFromTop(int n)
        {
            return n <= _cards.Count ? _cards[_cards.Count - n] : null;
        }

        // 1 for the top card.
        public int GetCardPosFromEnd(Card card)
        {
            return _cards.Count - _cards.IndexOf(card);
        }

        public List<Card> GetCards()
        {
            return _cards;
        }

        public void ForceAdd(Card card)
        {
            _cards.Add(card);
            card.Pile = this;
        }

        #endregion

        #region Shuffle

        // Puts the cards in the ordering that the seed numbers, counted over the cards' Sequences,
        // and returns the number used. A seed that is no whole number throws.
        public string Shuffle(string seed)
        {
            BigInteger places = 1;
            for (int i = 2; i <= _cards.Count; i++)
            {
                places *= i;
            }

            BigInteger index = BigInteger.Parse(seed, NumberStyles.None, CultureInfo.InvariantCulture) % places;
            BigInteger rest = index;
            List<Card> remaining = _cards.OrderBy(c => c.Sequence).ToList();
            _cards.Clear();

            for (int i = remaining.Count; i > 0; i--)
            {
                places /= i;
                int pick = (int)(rest / places);
                rest %= places;

                _cards.Add(remaining[pick]);
                remaining.RemoveAt(pick);
            }

            return index.ToString();
        }

        // The seed whose shuffle puts the Sequences deck[0..count) in that order, bottom first.
        public static BigInteger ConstructSeedFromDeck(uint[] deck, int count)
        {
            List<uint> remaining = deck.Take(count).OrderBy(s => s).ToList();
            BigInteger index = 0;

            for (int i = 0; i < count; i++)
            {
                int pick = remaining.IndexOf(deck[i]);
                remaining.RemoveAt(pick);
                index = index * (count - i) + pick;
            }

            return index;
        }

        #endregion
    }
}
