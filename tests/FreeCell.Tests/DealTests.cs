/*
 * Checks how a seed and a deal script become a board. A "$" seed deals a classic numbered game, a
 * bare number deals a repeatable shuffle, and no seed deals a random game. GenerateDealData must
 * replay a played position exactly.
 */
using System.Linq;
using Torrarex.CardLogic;
using Torrarex.Solitaire.FreeCell;

namespace FreeCell.Tests
{
    public class DealTests
    {
        private static string[] Tableaus(FreeCellAuthority game)
        {
            return Enumerable.Range(0, 8).Select(i => game.Cards("Tableau" + i)).ToArray();
        }

        [Fact]
        public void ClassicSeedDealsMicrosoftGame()
        {
            FreeCellAuthority game = Board.Classic("$1");

            Assert.Equal("JD KD 2S 4C 3S 6D 6S", game.Cards("Tableau0"));
            Assert.Equal("5H 3H 3C 7S 7D TC", game.Cards("Tableau7"));

            // A "$" followed by no number is refused, and Deal reports it by returning false.
            game.CardSupply.DeckSeed = "$abc";
            Assert.False(game.Deal());
        }

        [Fact]
        public void RandomAndNumberSeedsDealEveryCard()
        {
            FreeCellAuthority game = new FreeCellAuthority();
            game.Setup();
            Assert.True(game.Deal());
            // With no seed set, Deal stores the "$"-numbered seed it picked.
            Assert.Matches(@"^\$\d+$", game.CardSupply.DeckSeed);
            Assert.Equal(52, Tableaus(game).Sum(t => t.Split(' ').Length));

            game.CardSupply.DeckSeed = "123456789";
            Assert.True(game.Deal());
            string[] first = Tableaus(game);
            Assert.Equal(52, first.SelectMany(t => t.Split(' ')).Distinct().Count());
            Assert.True(game.Deal());
            // Dealing the same number seed twice lays out the same eight tableaus and leaves the
            // seed as given.
            Assert.Equal(first, Tableaus(game));
            Assert.Equal("123456789", game.CardSupply.DeckSeed);

            // Reset clears the seed, so the next Deal again picks a new "$" seed.
            game.Reset();
            Assert.True(game.Deal());
            Assert.StartsWith("$", game.CardSupply.DeckSeed);

            // A seed that is no number, and a script that is no action, are refused.
            game.CardSupply.DeckSeed = "xyz";
            Assert.False(game.Deal());
            game.CardSupply.DeckSeed = "$1";
            // The script starts with MOVE instead of BEGIN.
            game.ForceDealScript("MOVE Root Tableau0 52");
            Assert.False(game.Deal());
        }

        [Fact]
        public void DealDataReplaysThePosition()
        {
            FreeCellAuthority game = Board.Classic("$1");
            game.PlayAceOfClubs();
            string[] piles = new[] { "Free0", "Free1", "Foundation0" }.Concat(Enumerable.Range(0, 8).Select(i => "Tableau" + i)).ToArray();
            string[] before = piles.Select(game.Cards).ToArray();

            // The data's script replays both the deal and the ace-of-clubs moves, so Foundation0
            // comes back holding AC.
            DealData data = game.GenerateDealData();
            game.CardSupply.DeckSeed = data.Seed;
            game.ForceDealScript(data.Script);
            Assert.True(game.Deal());

            Assert.Equal(before, piles.Select(game.Cards).ToArray());
            Assert.Equal("AC", game.Cards("Foundation0"));
        }
    }
}
