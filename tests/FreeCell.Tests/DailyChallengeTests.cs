/*
 * Checks each daily FreeCell challenge on a dealt board. Each challenge is built from text
 * parameters, dealt from its own DeckSeeds and played through the Board helpers. The test then
 * asks it for its hint, counters, win and move state. Challenge hints are compared against card
 * Sequence numbers that are looked up after the deal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torrarex.CardLogic;
using Torrarex.Solitaire.FreeCell;

namespace FreeCell.Tests
{
    public class DailyChallengeTests
    {
        private static Dictionary<string, string> Params(params string[] pairs)
        {
            // Pairs up alternating keys and values, e.g. ("NUMBERTOPLAY", "2", "VALUETOPLAY",
            // "Ace") gives two entries; a trailing odd word is dropped by the halved count, and a
            // repeated key throws.
            return Enumerable.Range(0, pairs.Length / 2).ToDictionary(i => pairs[2 * i], i => pairs[2 * i + 1]);
        }

        // Deals classic game 1 from the challenge's own seeds.
        private static T DealGameOne<T>(T daily) where T : IDailyFreeCellAuthority
        {
            daily.Setup();
            daily.DeckSeeds = new List<string> { "$1" };
            Assert.True(daily.Deal());
            return daily;
        }

        private static string Sequences(FreeCellAuthority game, params string[] cards)
        {
            // Single throws unless exactly one card has that text, so a misspelled card fails here
            // rather than in the hint comparison.
            return string.Join(" ", cards.Select(c => game.CardSupply.GetCardList().Single(card => card.ToString() == c).Sequence));
        }

        [Fact]
        public void SolveGameCountsMovesAndTime()
        {
            SolveGameDailyFreeCellAuthority daily = new SolveGameDailyFreeCellAuthority(Params());
            daily.MovesAllowed = 2;
            daily.StartingTime = TimeSpan.FromSeconds(90);
            DealGameOne(daily);

            Assert.Equal("JD KD 2S 4C 3S 6D 6S", daily.Cards("Tableau0"));
            Assert.True(daily.CardSupply.IsTimerCountdown);
            Assert.Equal(90, daily.GetStartingTime());
            Assert.Equal(CardOp.Op.Ignore, daily.GetHint().Opcode);

            // TotalMoves is read after the deal rather than assumed zero; one move adds one, and
            // UNDO takes it back off.
            int dealt = daily.TotalMoves;
            daily.Play("MOVE Tableau5 Free0 1");
            Assert.Equal(dealt + 1, daily.TotalMoves);
            daily.Play("UNDO 1");
            Assert.Equal(dealt, daily.TotalMoves);

            daily.Play("MOVE Tableau5 Free0 1");
            Assert.Equal(MoveState.AtLeastOneMove, daily.CurrentMoveState());
            daily.Play("MOVE Tableau5 Free1 1");
            // The second counted move uses up MovesAllowed of 2 without a win, so the state turns
            // to GameLost; after the first it was still AtLeastOneMove.
            Assert.Equal(MoveState.GameLost, daily.CurrentMoveState());
        }

        [Fact]
        public void PlayCardIsWonWhenTheCardTopsAFoundation()
        {
            PlayCardDailyFreeCellAuthority daily = DealGameOne(new PlayCardDailyFreeCellAuthority(Params("CARDTOPLAY", "AC")));
            // The hint names the target card by its Sequence after CHALLENGE, not by its text.
            Assert.Equal("CHALLENGE " + Sequences(daily, "AC"), daily.GetHint().ToString());

            Assert.False(daily.IsGameWon());
            daily.PlayAceOfClubs();
            Assert.True(daily.IsGameWon());
            Assert.Equal(1, daily.NumberPlayed);

            // "10h" is read as the ten of hearts, TH, so a numeric ten and a lower-case suit are
            // both accepted.
            PlayCardDailyFreeCellAuthority ten = DealGameOne(new PlayCardDailyFreeCellAuthority(Params("CARDTOPLAY", "10h")));
            Assert.Equal("CHALLENGE " + Sequences(ten, "TH"), ten.GetHint().ToString());
        }

        [Fact]
        public void PlayValuesCountsFoundationsAtTheValue()
        {
            PlayValuesDailyFreeCellAuthority daily = DealGameOne(new PlayValuesDailyFreeCellAuthority(Params("NUMBERTOPLAY", "2", "VALUETOPLAY", "Ace")));
            Assert.Equal("CHALLENGE " + Sequences(daily, "AH", "AS", "AC", "AD"), daily.GetHint().ToString());

            daily.PlayAceOfClubs();
            Assert.Equal(1, daily.NumberPlayed);
            Assert.False(daily.IsGameWon());

            // With the ace of clubs played, the ace of spades tops Tableau5, and playing it
            // reaches the two aces asked for.
            daily.Play("MOVE Tableau5 Foundation3 1");
            Assert.Equal(2, daily.NumberPlayed);
            Assert.True(daily.IsGameWon());
        }

        [Fact]
        public void CardToCardIsWonOnlyByStackingTheCards()
        {
            CardToCardDailyFreeCellAuthority daily = Board.Deal(new CardToCardDailyFreeCellAuthority(Params("STACKCARD", "7c", "BASECARD", "8h")),
                ("Tableau0", "KS 8H"), ("Tableau1", "7C"), ("Tableau2", "8D"));
            // 7C first goes onto the 8D, which is not the base card, so nothing is won; moved on
            // onto the 8H, it wins.
            daily.Play("MOVE Tableau1 Tableau2 1");
            Assert.False(daily.IsGameWon());
            daily.Play("MOVE Tableau2 Tableau0 1");
            Assert.True(daily.IsGameWon());

            CardToCardDailyFreeCellAuthority solved = Board.Deal(new CardToCardDailyFreeCellAuthority(Params("STACKCARD", "QH", "BASECARD", "KS")),
                ("Foundation0", Board.Suit('C', 13)), ("Foundation1", Board.Suit('D', 13)), ("Foundation2", Board.Suit('H', 13)),
                ("Foundation3", Board.Suit('S', 12)), ("Tableau0", "KS"));
            // QH already lies on its foundation, so it can never be stacked on KS; completing the
            // foundations then gives BadGame, not a win.
            solved.Play("MOVE Tableau0 Foundation3 1");
            Assert.Equal(MoveState.BadGame, solved.CurrentMoveState());
        }

        [Fact]
        public void ChallengeWithoutItsParametersThrows()
        {
            Func<object>[] creations =
            {
                () => new PlayCardDailyFreeCellAuthority(Params()),
                () => new PlayValuesDailyFreeCellAuthority(Params("NUMBERTOPLAY", "2")),
                () => new PlayValuesDailyFreeCellAuthority(Params("NUMBERTOPLAY", "2", "VALUETOPLAY", "Eleven")),
                () => new CardToCardDailyFreeCellAuthority(Params("STACKCARD", "7C")),
            };

            foreach (Func<object> create in creations)
            {
                // Assert.Throws matches the exact type, so each constructor must throw a plain
                // Exception with this message, not a subclass.
                Assert.Equal("Invalid parameter passed in creating Daily Challenge", Assert.Throws<Exception>(create).Message);
            }
        }
    }
}
