/*
 * Checks FreeCell's move rules, tips, scoring, undo, hints, automatic moves, move state and game
 * figures. The boards are either laid out card by card through Board.Deal or dealt as classic game
 * 1. Refusals are read back through the tips the game raises on OnTip, which this class collects
 * as text.
 */
using System.Collections.Generic;
using System.Linq;
using Torrarex.CardLogic;
using Torrarex.Solitaire.FreeCell;

namespace FreeCell.Tests
{
    public class PlayTests
    {
        private readonly List<string> _tips = new List<string>();

        // One empty free cell, no empty tableau: room to move two cards at once.
        private FreeCellAuthority Rules()
        {
            FreeCellAuthority game = Board.Deal(new FreeCellAuthority(),
                ("Foundation0", "AC"), ("Free0", "2C"), ("Free1", "QD"), ("Free2", "JD"),
                ("Tableau0", "KS 8H"), ("Tableau1", "7C"), ("Tableau2", "7D"), ("Tableau3", "6S"),
                ("Tableau4", "5H 3C"), ("Tableau5", "9S 8D 7S"), ("Tableau6", "TH"), ("Tableau7", "KH QC"));
            // Added after the deal, so only tips from the test's own checks are collected; each is
            // the tip name followed by its arguments, space-separated.
            game.OnTip += (sender, e) => _tips.Add(e.Tip + string.Concat((e.Args ?? new string[0]).Select(a => " " + a)));
            return game;
        }

        // Stuck: every free cell full, no empty tableau, no card that can go anywhere.
        private static FreeCellAuthority Stuck()
        {
            return Board.Deal(new FreeCellAuthority(),
                ("Free0", "KC"), ("Free1", "KD"), ("Free2", "KH"), ("Free3", "KS"),
                ("Tableau0", "2C"), ("Tableau1", "4C"), ("Tableau2", "6C"), ("Tableau3", "8C"),
                ("Tableau4", "TC"), ("Tableau5", "2S"), ("Tableau6", "4S"), ("Tableau7", "6S"));
        }

        private string Refused(FreeCellAuthority game, string move)
        {
            // Cleared first so the result holds only this move's tips, joined by ", ", and is
            // empty where the refusal raised none.
            _tips.Clear();
            Assert.False(game.IsActionAllowed(game.Action(move), true), move);
            return string.Join(", ", _tips);
        }

        [Fact]
        public void TableauMovesFollowColourOrderAndFreeSpace()
        {
            FreeCellAuthority game = Rules();

            // 7C on the red 8H passes; 7D on it is the same colour, and 6S is not one lower.
            Assert.True(game.IsActionAllowed(game.Action("MOVE Tableau1 Tableau0 1"), true));
            Assert.Equal("Tips_SameColor", Refused(game, "MOVE Tableau2 Tableau0 1"));
            Assert.Equal("Tips_OutOfOrder", Refused(game, "MOVE Tableau3 Tableau0 1"));
            // 3C on 5H is no ordered run, so the two cards cannot move together.
            Assert.Equal("Tips_FreeCell_MoveCards", Refused(game, "MOVE Tableau4 Tableau3 2"));
            // The tip's arguments are the three cards asked for and the two there is room for.
            Assert.Equal("Tips_FreeCell_InsufficientFreeSpace_Plural 3 2", Refused(game, "MOVE Tableau5 Tableau6 3"));

            // JD onto QC empties a second cell, and the same three-card move then passes.
            game.Play("MOVE Free2 Tableau7 1");
            game.Play("MOVE Tableau5 Tableau6 3");
            Assert.Equal("TH 9S 8D 7S", game.Cards("Tableau6"));

            Assert.True(game.CanPickupCard(game.CardSupply.GetPile("Tableau6").NthFromTop(3)));
            // 9S heads the ordered run 9S 8D 7S and can be picked up; KS cannot, as the 8H on it
            // does not follow it.
            Assert.False(game.CanPickupCard(game.CardSupply.GetPile("Tableau0").NthFromTop(2)));
        }

        [Fact]
        public void FreeCellsAndFoundationsTakeOneFittingCard()
        {
            FreeCellAuthority game = Rules();

            Assert.True(game.IsActionAllowed(game.Action("MOVE Tableau1 Free3 1"), true));
            // An occupied cell, or two cards into one cell, is refused without any tip.
            Assert.Equal("", Refused(game, "MOVE Tableau1 Free0 1"));
            Assert.Equal("", Refused(game, "MOVE Tableau5 Free3 2"));
            // 3C cannot follow AC, and 2C cannot start an empty foundation; both give the same
            // tip.
            Assert.Equal("Tips_FoundationPile", Refused(game, "MOVE Tableau4 Foundation0 1"));
            Assert.Equal("Tips_FoundationPile", Refused(game, "MOVE Free0 Foundation1 1"));
            // QD on 8H is reported as a colour fault, though it is out of order too.
            Assert.Equal("Tips_SameColor", Refused(game, "MOVE Free1 Tableau0 1"));
            Assert.True(game.IsActionAllowed(game.Action("MOVE Free0 Foundation0 1"), true));
            Assert.True(game.IsActionAllowed(game.Action("MOVE Free2 Tableau7 1"), true));

            Assert.True(game.CanPickupCard(game.CardSupply.GetPile("Free1").Top));
            Assert.False(game.CanAcceptCards(game.CardSupply.GetPile("Free0")));
            Assert.True(game.CanAcceptCards(game.CardSupply.GetPile("Free3")));
            Assert.True(game.CanAcceptCards(game.CardSupply.GetPile("Foundation1")));

            _tips.Clear();
            game.TriggerTip(new TipEventArgs("Tips_Custom", new[] { "1" }));
            Assert.Equal(new[] { "Tips_Custom 1" }, _tips);
        }

        [Fact]
        public void MovesScoreAndUndo()
        {
            FreeCellAuthority game = Rules();
            int score = game.CardSupply.Score;

            game.Play("MOVE Tableau1 Tableau0 1");
            Assert.Equal("KS 8H 7C", game.Cards("Tableau0"));
            // A tableau-to-tableau move leaves the score as it was; 2C onto its foundation then
            // adds 250.
            Assert.Equal(score, game.CardSupply.Score);

            game.Play("MOVE Free0 Foundation0 1");
            Assert.Equal("AC 2C", game.Cards("Foundation0"));
            Assert.Equal(score + 250, game.CardSupply.Score);

            // UNDO 2 takes back both moves, latest first, restoring every pile.
            game.Play("UNDO 2");
            Assert.Equal("AC", game.Cards("Foundation0"));
            Assert.Equal("2C", game.Cards("Free0"));
            Assert.Equal("KS 8H", game.Cards("Tableau0"));
            // The UNDO action is scored too: the 250 gained, less the 200 the undo scores, leaves
            // 50 above the start.
            Assert.Equal(score + 50, game.CardSupply.Score);
        }

        [Fact]
        public void HintsAnswerAndCycleThroughMoves()
        {
            FreeCellAuthority game = Board.Classic("$1");
            Assert.Equal("MOVE Tableau5 Free0 1", game.GetHint().ToString());

            game = Rules();
            // GetHint(true) steps to the next hint on each call, while plain GetHint() still
            // answers MOVE Free2 Tableau7 1 afterwards.
            List<string> hints = Enumerable.Range(0, 12).Select(i => game.GetHint(true).ToString()).ToList();
            Assert.Equal("MOVE Free2 Tableau7 1", game.GetHint().ToString());
            Assert.Contains("MOVE Tableau1 Tableau0 1", hints);
            Assert.True(hints.Distinct().Count() > 2);
            // The first hint's second appearance gives the cycle length, and the hints after it
            // repeat the first cycle in order.
            int cycle = hints.IndexOf(hints[0], 1);
            Assert.Equal(hints.Take(cycle), hints.Skip(cycle).Take(cycle));

            // With no move anywhere, the hint is the Ignore op.
            Assert.Equal(CardOp.Op.Ignore, Stuck().GetHint().Opcode);
        }

        [Fact]
        public void HintPlaysTheNextFoundationCardFromFreeCell()
        {
            FreeCellAuthority game = Board.Deal(new FreeCellAuthority(),
                ("Foundation0", "AC"), ("Foundation1", "AD"), ("Foundation2", "AH"), ("Foundation3", "AS"),
                ("Free0", "2C"), ("Tableau0", "KH 9D"), ("Tableau1", "8S"));

            // Playing 2C onto clubs is hinted ahead of putting 8S on the red 9D.
            Assert.Equal("MOVE Free0 Foundation0 1", game.GetHint().ToString());
        }

        [Fact]
        public void AutomaticMovesPlaySafeCards()
        {
            FreeCellAuthority game = Board.Deal(new FreeCellAuthority(),
                ("Foundation0", "AC 2C"), ("Foundation2", "AH"), ("Foundation3", "AS 2S"),
                ("Tableau0", "3C"), ("Tableau1", "2H"), ("Tableau2", "AD"), ("Tableau3", "3H"));
            List<string> moves = new List<string>();

            // Each automatic move is run before the next is asked for, so 3H can follow once 2H
            // lies on hearts; null ends the loop.
            for (CardAction move = game.GetAutomaticMove(); move != null; move = game.GetAutomaticMove())
            {
                moves.Add(move.Ops[0].ToString());
                game.CardSupply.RunAction(move);
            }

            // 3C stays in Tableau0 although the clubs foundation stands at 2C.
            Assert.Equal(new[] { "MOVE Tableau1 Foundation2 1", "MOVE Tableau2 Foundation1 1", "MOVE Tableau3 Foundation2 1" }, moves);
            Assert.Equal("3C", game.Cards("Tableau0"));
        }

        [Fact]
        public void MoveStateAndWin()
        {
            FreeCellAuthority stuck = Stuck();
            Assert.Equal(MoveState.NoMoves, stuck.CurrentMoveState());
            Assert.Null(stuck.GetAutomaticMove());

            FreeCellAuthority game = Board.Deal(new FreeCellAuthority(),
                ("Foundation0", Board.Suit('C', 13)), ("Foundation1", Board.Suit('D', 13)), ("Foundation2", Board.Suit('H', 13)),
                ("Foundation3", Board.Suit('S', 12)), ("Tableau0", "KS"));
            // With only KS left, one move remains, and three suits count as completed stacks.
            Assert.Equal(MoveState.AtLeastOneMove, game.CurrentMoveState());
            Assert.False(game.IsGameWon());
            Assert.Equal(3, game.GetCompletedStacks());

            game.Play("MOVE Tableau0 Foundation3 1");
            Assert.True(game.IsGameWon());
            Assert.Equal(4, game.GetCompletedStacks());
        }

        [Fact]
        public void GameFiguresFollowMovesUntilReset()
        {
            FreeCellAuthority game = Board.Classic("$1");
            // Classic game 1 starts with empty cells, and its longest tableau holds seven cards.
            Assert.Equal(0, game.MaxCardsInCells);
            Assert.Equal(7, game.MaxCardsInTableau);

            game.Play("MOVE Tableau5 Free0 1");
            game.Play("MOVE Tableau5 Free1 1");
            // Two cards go to the cells, and the third card from Tableau5 makes Tableau2 eight
            // long; the figures keep those highs.
            game.Play("MOVE Tableau5 Tableau2 1");
            Assert.Equal(2, game.MaxCardsInCells);
            Assert.Equal(8, game.MaxCardsInTableau);

            // Reset brings both figures to zero, not back to the dealt seven.
            game.Reset();
            Assert.Equal(0, game.MaxCardsInCells);
            Assert.Equal(0, game.MaxCardsInTableau);
        }
    }
}
