using System.Collections.Generic;

namespace Torrarex.CardLogic
{
    // The cards of one game, the piles they lie in, the score and the actions that can be undone.
    public class Supply
    {
        private readonly Dictionary<string, Pile> _piles = new Dictionary<string, Pile>();
        private readonly List<Card> _cards = new List<Card>();
        private readonly List<CardAction> _history = new List<CardAction>();

        public IGameAuthority Authority { get; set; }

        public string DeckSeed { get; set; }

        public int Score { get; private set; }

        // Every script can move from the root.
        public Pile RootPile { get; private set; }

        // A front end sets these; the library has no animation or timer of its own.
        public ICardAnimator CardAnimator { get; set; }

        public bool IsTimerCountdown { get; set; }

        public bool WaitingForAnimation { get; set; }

        public bool WaitingForBlockingAnimation { get; set; }

        // The name is the game's own; nothing here reads it.
        public Supply(string name)
        {
            RootPile = new Pile("Root", "Root");
            _piles.Add(RootPile.Name, RootPile);
        }

        #region Piles and cards

        public void AddPile(string name, string type)
        {
            _piles.Add(name, new Pile(name, type));
        }

        // The pile of that name, or null.
        public Pile GetPile(string name)
        {
            Pile pile;
            return _piles.TryGetValue(name, out pile) ? pile : null;
        }

        public int Count
        {
            get { return _cards.Count; }
        }

        public List<Card> GetCardList()
        {
            return _cards;
        }

        // Puts decks x suits x 13 cards into the root pile.
        public void CreateCards(int decks, int suits, int wildCards)
        {
            for (int deck = 0; deck < decks; deck++)
            {
                for (CardValue value = CardValue.Ace; value <= CardValue.King; value++)
                {
                    for (int suit = 0; suit < suits; suit++)
                    {
                        Card card = new Card(this, value, CardSuit.Club + suit, deck, _cards.Count);
                        _cards.Add(card);
                        RootPile.ForceAdd(card);
                    }
                }
            }
        }

        #endregion

        #region Game

        // Every card back into the root pile; the score and the undo history cleared.
        public void PrepareGame()
        {
            foreach (Pile pile in _piles.Values)
            {
                pile.GetCards().Clear();
            }

            foreach (Card card in _cards)
            {
                RootPile.ForceAdd(card);
            }

            Score = 0;
            _history.Clear();
        }

        // The same, and the next deal is a new random game.
        public void ResetGame()
        {
            PrepareGame();
            DeckSeed = null;
        }

        // The cards are in their dealt order; a front end would follow here.
        public void OnShuffleCards()
        {
        }

        // The deal itself can't be undone.
        public void StartGame()
        {
            _history.Clear();
        }

        #endregion

        #region Actions

        // Runs one action: its moves, or the undoing of earlier actions, then its score and the authority's answers.
        public void RunAction(CardAction action)
        {
            int undoCount = action.GetActionUndoCount();

            if (undoCount > 0)
            {
                for (int i = 0; i < undoCount && _history.Count > 0; i++)
                {
                    CardAction undone = _history[_history.Count - 1];
                    _history.RemoveAt(_history.Count - 1);

                    for (int j = undone.Ops.Count - 1; j >= 0; j--)
                    {
                        CardOp op = undone.Ops[j];
                        if (op.Opcode == CardOp.Op.Move)
                        {
                            MoveCards(op.GetPile(CardOp.eMoveParams.Dest), op.GetPile(CardOp.eMoveParams.Pile), op.GetNumber(CardOp.eMoveParams.NumCards));
                        }
                    }

                    if (undone.Tag != 0)
                    {
                        Authority.OnRunSpecialAction(undone.Tag, true);
                    }
                }
            }
            else
            {
                foreach (CardOp op in action.Ops)
                {
                    if (op.Opcode == CardOp.Op.Move)
                    {
                        MoveCards(op.GetPile(CardOp.eMoveParams.Pile), op.GetPile(CardOp.eMoveParams.Dest), op.GetNumber(CardOp.eMoveParams.NumCards));
                    }
                }
            }

            Score += Authority.GetScoreForAction(action);
            Authority.OnRunAction(action, undoCount > 0, false);

            if (undoCount == 0)
            {
                if (action.Tag != 0)
                {
                    Authority.OnRunSpecialAction(action.Tag, false);
                }

                _history.Add(action);
            }
        }

        // Takes the top count cards of one pile onto another, in the same order.
        private static void MoveCards(Pile from, Pile to, int count)
        {
            List<Card> cards = from.GetCards();
            List<Card> moved = cards.GetRange(cards.Count - count, count);
            cards.RemoveRange(cards.Count - count, count);

            foreach (Card card in moved)
            {
                to.ForceAdd(card);
            }
        }

        #endregion
    }
}
