using System.Collections.Generic;
using System.Linq;
using Torrarex.CardLogic;
using Torrarex.Solitaire.FreeCell;

namespace FreeCell.Tests
{
    // Deals positions of a test's own through the replay path: a shuffle seed and a deal script.
    internal static class Board
    {
        // Each pile's cards, bottom first; the cards no pile names stay in the root pile.
        public static T Deal<T>(T game, params (string Pile, string Cards)[] piles) where T : FreeCellAuthority
        {
            game.Setup();
            // Keyed by each card's ToString form, so scripts must name cards that way, e.g. "TC"
            // and not "10C"; a name missing from the supply throws at the lookup below.
            Dictionary<string, uint> sequences = game.CardSupply.GetCardList().ToDictionary(c => c.ToString(), c => (uint)c.Sequence);
            List<string[]> cards = piles.Select(p => p.Cards.Split(' ')).ToList();

            // The first pile's cards lie on top of the root, as the script moves them first.
            IEnumerable<string> placed = cards.AsEnumerable().Reverse().SelectMany(c => c);
            // Cards no pile names come first, in supply order, so they lie at the bottom of the
            // root and are never moved out of it.
            uint[] deck = sequences.Keys.Except(placed).Concat(placed).Select(c => sequences[c]).ToArray();

            // The seed is built from this order, so the deal starts from the deck as arranged
            // here.
            game.CardSupply.DeckSeed = Pile.ConstructSeedFromDeck(deck, deck.Length).ToString();
            // E.g. ("Tableau0", "KS 8H"), ("Tableau1", "7C") give "BEGIN MOVE Root Tableau0 2 MOVE
            // Root Tableau1 1 END".
            game.ForceDealScript("BEGIN " + string.Concat(piles.Select((p, i) => $"MOVE Root {p.Pile} {cards[i].Length} ")) + "END");
            // Deal returns false for a seed or script it refuses, so a bad position fails here.
            Assert.True(game.Deal());
            return game;
        }

        // The suit's cards from the ace up, e.g. Suit('C', 3) is "AC 2C 3C".
        public static string Suit(char suit, int count)
        {
            // Ten is written T to match the card names; a count above 13 still stops at the king.
            return string.Join(" ", "A23456789TJQK".Take(count).Select(v => $"{v}{suit}"));
        }

        public static string Cards(this FreeCellAuthority game, string pile)
        {
            // Listed bottom first, the same form Deal takes.
            return string.Join(" ", game.CardSupply.GetPile(pile).GetCards());
        }

        public static CardAction Action(this FreeCellAuthority game, string text)
        {
            CardAction action = new CardAction(game.CardSupply);
            action.Parse(text.Split(' '), 0);
            return action;
        }

        // Checks the action as a front end would, and runs it.
        public static void Play(this FreeCellAuthority game, string text)
        {
            CardAction action = game.Action(text);
            // The move text is the assert message, so a failure names the refused move.
            Assert.True(game.IsActionAllowed(action, true), text);
            game.CardSupply.RunAction(action);
        }

        // In game 1 the ace of clubs lies under 2C and 3D, the ace of spades under it.
        public static void PlayAceOfClubs(this FreeCellAuthority game)
        {
            game.Play("MOVE Tableau5 Free0 1");
            game.Play("MOVE Tableau5 Free1 1");
            game.Play("MOVE Tableau5 Foundation0 1");
        }

        public static FreeCellAuthority Classic(string seed)
        {
            FreeCellAuthority game = new FreeCellAuthority();
            game.Setup();
            game.CardSupply.DeckSeed = seed;
            Assert.True(game.Deal());
            return game;
        }
    }
}
