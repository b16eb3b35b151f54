/*
 * Deals 52 FreeCell cards from a numeric seed using a linear congruential generator, and also
 * gives a fixed deal for debugging. GetDeal builds an ordered pack, then draws a pseudo-random
 * card for each of 52 steps and writes it into a flat array. Each draw advances the generator
 * state once.
 */
using System;
using System.Collections.Generic;
using Torrarex.CardLogic;

namespace Torrarex.Solitaire.FreeCell
{
	public class FreecellRandom
	{
        public uint DealNumber { get; private set; }

        private uint _state;
        public FreecellRandom(uint seed)
        {
            DealNumber = seed;
            _state = seed;
        }

        public uint GetNext()
        {
            // The uint product wraps modulo 2^32, and 2^31 divides 2^32, so this still gives the
            // exact result mod 2^31. Dividing by 0x10000 returns the upper 15 bits, from 0 to
            // 32767.
            _state = (214013 * _state + 2531011) % 0x80000000;
            return _state / 0x10000;
        }

        public static KeyValuePair<CardValue, CardSuit>[] GetDeal(uint seed)
        {
            KeyValuePair<CardValue, CardSuit>[] deal = new KeyValuePair<CardValue, CardSuit>[52];
            List<KeyValuePair<CardValue, CardSuit>> freeCards = new List<KeyValuePair<CardValue, CardSuit>>(52);
            FreecellRandom r = new FreecellRandom(seed);

            // Cards are listed value by value, each in every non-blank suit, so the draws depend
            // on the enum declaration order.
            foreach (CardValue v in Enum.GetValues(typeof(CardValue)))
            {
                foreach (CardSuit s in Enum.GetValues(typeof(CardSuit)))
                {
                    if (s != CardSuit.Blank && v != CardValue.Blank)
                    {
                        freeCards.Add(new KeyValuePair<CardValue, CardSuit>(v, s));
                    }
                }
            }

            for (int i = 0, column = 1; i < 52; i++)
            {
                int cardToMoveIndex = (int)(r.GetNext() % freeCards.Count);

                // Swapping the chosen card to the end lets it be taken and removed from the tail.
                var c = freeCards[freeCards.Count - 1];
                freeCards[freeCards.Count - 1] = freeCards[cardToMoveIndex];
                freeCards[cardToMoveIndex] = c;

                // Each run of eight draws is a column, counted from 1. Even columns are stored
                // reversed: column 2 maps i=8 to slot 15 and i=15 to slot 8. The last four draws,
                // in column 7, go in order.
                if (column % 2 == 0)
                {
                    deal[8 * column - i % 8 - 1] = freeCards[freeCards.Count - 1];
                }
                else
                {
                    deal[i] = freeCards[freeCards.Count - 1];
                }
                freeCards.Remove(freeCards[freeCards.Count - 1]);

                if ((i+1) % 8 == 0)
                {
                    column++;
                }
            }

            return deal;
        }

        public static KeyValuePair<CardValue, CardSuit>[] GetSimpleDebugDeal()
        {
            KeyValuePair<CardValue, CardSuit>[] deal = new KeyValuePair<CardValue, CardSuit>[52];
            List<KeyValuePair<CardValue, CardSuit>> freeCards = new List<KeyValuePair<CardValue, CardSuit>>(52);

            foreach (CardValue v in Enum.GetValues(typeof(CardValue)))
            {
                foreach (CardSuit s in Enum.GetValues(typeof(CardSuit)))
                {
                    if (s != CardSuit.Blank && v != CardValue.Blank)
                    {
                        freeCards.Add(new KeyValuePair<CardValue, CardSuit>(v, s));
                    }
                }
            }

            // The first 35 slots take tail cards in reverse build order. After that, index 0 is
            // swapped to the end, so the remaining cards 0..16 come out as 0, 16, 15, ..., 1.
            for (int i = 0; i < 52; i++)
            {
                if (i < 35)
                {
                    deal[i] = freeCards[freeCards.Count - 1];
                    freeCards.Remove(freeCards[freeCards.Count - 1]);
                }
                else
                {
                    int cardIndex = 0;

                    var c = freeCards[freeCards.Count - 1];
                    freeCards[freeCards.Count - 1] = freeCards[cardIndex];
                    freeCards[cardIndex] = c;

                    deal[i] = freeCards[freeCards.Count - 1];
                    freeCards.Remove(freeCards[freeCards.Count - 1]);
                }
            }

            return deal;
        }
    }
}
