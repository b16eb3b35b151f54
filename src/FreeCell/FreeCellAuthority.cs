using System;
using System.Collections.Generic;
using System.Diagnostics;
using Torrarex.CardLogic;

namespace Torrarex.Solitaire.FreeCell
{
    /// <summary>
    /// Rules authority for FreeCell: one 52-card deck, four foundations, four free cells and eight
    /// tableaus.
    /// </summary>
    public class FreeCellAuthority : IGameAuthority
    {
        public event OnTipEventHandler OnTip;

        public event OnBonusEffectEventHandler OnBonusEffect;

        public event OnAuthorityDealEventHanlder OnDealEvent;

        private Supply _cardSupply;

        /// <summary>
        /// The last hint returned in cycle mode, used to step to the next one. It is only read and
        /// written when cycle is true.
        /// </summary>
        private CardOp _lastHint;

        /// <summary>
        /// High-water marks updated in OnRunAction. Undo never lowers them; only Reset zeroes them.
        /// </summary>
        public int MaxCardsInCells { get; private set; }

        public int MaxCardsInTableau { get; private set; }

        public Supply CardSupply
        {
            get { return _cardSupply; }
            private set { _cardSupply = value; }
        }

        public virtual bool IsChallenge
        {
            get { return false; }
        }

        public int MAX_DEALS
        {
            get { return 0; }
        }

        /// <summary>
        /// The script run after every deal. Subclasses may replace it, and ForceDealScript sets it.
        /// </summary>
        protected string DealScript = DefaultDealScript;

        public FreeCellAuthority()
        {
            // The supply keeps a back-reference so it can ask this authority about moves.
            CardSupply = new Supply("FreeCell");
            CardSupply.Authority = this;
        }
        #region IGameAuthority Members

        public void Setup()
        {
            // Pile names built here are looked up by string throughout this class, so renaming one
            // breaks those lookups.
            CardSupply.AddPile("Stock", "Stock");

            CardSupply.AddPile("Foundation0", "Foundation");    //Clubs
            CardSupply.AddPile("Foundation1", "Foundation");    //Diamonds
            CardSupply.AddPile("Foundation2", "Foundation");    //Hearts
            CardSupply.AddPile("Foundation3", "Foundation");    //Spades

            CardSupply.AddPile("Free0", "Free");
            CardSupply.AddPile("Free1", "Free");
            CardSupply.AddPile("Free2", "Free");
            CardSupply.AddPile("Free3", "Free");

            CardSupply.AddPile("Tableau0", "Tableau");
            CardSupply.AddPile("Tableau1", "Tableau");
            CardSupply.AddPile("Tableau2", "Tableau");
            CardSupply.AddPile("Tableau3", "Tableau");
            CardSupply.AddPile("Tableau4", "Tableau");
            CardSupply.AddPile("Tableau5", "Tableau");
            CardSupply.AddPile("Tableau6", "Tableau");
            CardSupply.AddPile("Tableau7", "Tableau");

            CardSupply.CreateCards(1, 4, 0);
        }

        public void Reset()
        {
            MaxCardsInCells = 0;
            MaxCardsInTableau = 0;

            CardSupply.ResetGame();
        }

        public int BoardsCompleted()
        {
            return -1;
        }

        public int NumDealsLeft()
        {
            return 0;
        }

        private bool UsesClassicSeeds(string deckseed)
        {
            // Classic seeds begin with a '$'.
            return (deckseed != null && deckseed.StartsWith("$"));
        }

        public virtual bool Deal()
        {
            try
            {
                CardSupply.PrepareGame();

                if (CardSupply.CardAnimator != null)
                {
                    CardSupply.CardAnimator.BeginShuffleAnimation();
                }

                if (CardSupply.DeckSeed == null)
                {
                    Random rand = new Random();
                    // Random.Next excludes its upper bound, so generated seeds run from $1 to
                    // $9999998. A generated seed always takes the classic path below.
                    CardSupply.DeckSeed = String.Format("${0}", rand.Next(1, 9999999));
                }

                if (UsesClassicSeeds(CardSupply.DeckSeed))
                {
                    uint seed;

                    // A seed of just "$", or one whose remainder is not a non-negative integer
                    // that fits in uint, aborts the deal with false.
                    if (uint.TryParse(CardSupply.DeckSeed.Substring(1), out seed))
                    {
                        // With DebugDisableShuffle set, the fixed debug deal is used and the
                        // parsed seed is ignored.
                        KeyValuePair<CardValue, CardSuit>[] deckList = Pile.DebugDisableShuffle ?
                            FreecellRandom.GetSimpleDebugDeal() :
                            FreecellRandom.GetDeal(seed);

                        // Both the card list and the root pile are emptied so the deck is rebuilt
                        // from this deal alone instead of being added to what PrepareGame left.
                        CardSupply.GetCardList().Clear();
                        CardSupply.RootPile.GetCards().Clear();
                        // deckList is read from index 51 down to 0, so deckList[51] is added to
                        // the root first. Each card's sequence number is its index in deckList.
                        // The deal must supply at least 52 entries.
                        for (int i = 51; i >= 0; i--)
                        {
                            Card card = new Card(CardSupply, deckList[i].Key, deckList[i].Value, 0, i);
                            CardSupply.GetCardList().Add(card);
                            CardSupply.RootPile.ForceAdd(card);
                        }
                    }
                    else
                    {
                        //Error case: deckseed might be corrupted
                        return false;
                    }
                }
                else
                {
                    // Seeds without '$' go through the root pile's own shuffle. Its return value
                    // replaces the stored seed.
                    CardSupply.DeckSeed = CardSupply.RootPile.Shuffle(CardSupply.DeckSeed);

                }

                CardSupply.OnShuffleCards();

                // The deal script runs after the root pile holds all 52 cards. The default script
                // moves them to Stock and deals back and forth across the eight tableaus: six full
                // passes of 8 give 48 cards, then Tableau0–3 get one more each. So Tableau0–3 end
                // with 7 cards and Tableau4–7 with 6.
                CardAction.RunActions(CardSupply, DealScript);

                CardSupply.StartGame();
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.Message);
                return false;
            }

            return true;
        }

        public void Tick(double playedTime)
        {

        }

        // number of empty free cell piles
        private int NumEmptyFreeCells()
        {
            int num = 0;

            if (CardSupply.GetPile("Free0").Empty)
                num++;
            if (CardSupply.GetPile("Free1").Empty)
                num++;
            if (CardSupply.GetPile("Free2").Empty)
                num++;
            if (CardSupply.GetPile("Free3").Empty)
                num++;

            return num;
        }

        // What is the maximum size of all the tableau piles?
        private int MaxTableauSize()
        {
            int max = 0;

            for (int i = 0; i <= 7; i++)
            {
                max = Math.Max(max, CardSupply.GetPile("Tableau" + i).Count);
            }

            return max;
        }

        // number of empty tableau piles
        private int NumEmptyTableaus()
        {
            int num = 0;

            if (CardSupply.GetPile("Tableau0").Empty)
                num++;
            if (CardSupply.GetPile("Tableau1").Empty)
                num++;
            if (CardSupply.GetPile("Tableau2").Empty)
                num++;
            if (CardSupply.GetPile("Tableau3").Empty)
                num++;
            if (CardSupply.GetPile("Tableau4").Empty)
                num++;
            if (CardSupply.GetPile("Tableau5").Empty)
                num++;
            if (CardSupply.GetPile("Tableau6").Empty)
                num++;
            if (CardSupply.GetPile("Tableau7").Empty)
                num++;

            return num;
        }

        /// <summary>
        /// Helper function to determine if a certain number of cards can be moved from one pile to another
        /// </summary>
        /// <param name="srcPile"></param>
        /// <param name="dstPile"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        private bool CanMoveCards(Pile srcPile, Pile dstPile, int count)
        {
            return CanMoveCards(srcPile, dstPile, count, false);
        }

        /// <summary>
        /// Helper function to determine if a certain number of cards can be moved from one pile to another
        /// </summary>
        /// <param name="srcPile"></param>
        /// <param name="dstPile"></param>
        /// <param name="numToBeMoved"></param>
        /// <param name="triggerTips"></param>
        /// <returns></returns>
        private bool CanMoveCards(Pile srcPile, Pile dstPile, int numToBeMoved, bool triggerTips)
        {
            // A single card always passes here, even from an empty source pile; the count check
            // below is skipped. Callers must check the source and the destination themselves.
            if (numToBeMoved == 1)
            {
                // If only one card is moved we don't need to check coloring or order.  The TableauCanTakeCard check does that.
                return true;
            }

            // Calculate how many cards our free cell capacity allows us to move
            int empty_tableaus = NumEmptyTableaus();
            int dest_empty_tableau;
            // An empty destination cannot also serve as a temporary spot, so it is left out of the
            // doubling. A null destination, as the hint search passes, counts every empty tableau,
            // so that capacity can be higher than for a real target.
            if (dstPile != null && dstPile.Empty)
                dest_empty_tableau = 1;
            else
                dest_empty_tableau = 0;
            double tableau_adjust = empty_tableaus - dest_empty_tableau;
            // Capacity for a group move is (empty free cells + 1) doubled for each empty tableau
            // other than the destination. For example, 2 empty free cells and 1 other empty
            // tableau allow (2 + 1) * 2 = 6 cards. With no empty cells or tableaus the limit is 1.
            int max_num = (NumEmptyFreeCells() + 1) * (int)Math.Pow(2, tableau_adjust);

            // Abort right away if there are not enough cards in the source pile or the number of cards to move is unreasonable
            if (srcPile.Count < numToBeMoved || numToBeMoved < 1)
            {
                return false;
            }

            // If the number of card we are trying to move is greater than our capacity then we punt
            if (numToBeMoved > max_num)
            {
                // The tip arguments are the requested count and the capacity. For example, moving
                // 5 with a capacity of 3 gives the plural form with "5" and "3".
                if (triggerTips == true)
                {
                    if (OnTip != null)
                    {
                        if (max_num <= 1)
                        {
                            OnTip(this, new TipEventArgs("Tips_FreeCell_InsufficientFreeSpace_Singular", new string[] { numToBeMoved.ToString(), max_num.ToString() }));
                        }
                        else
                        {
                            OnTip(this, new TipEventArgs("Tips_FreeCell_InsufficientFreeSpace_Plural", new string[] { numToBeMoved.ToString(), max_num.ToString() }));
                        }
                    }
                }
                return false;
            }

            // Assuming we have enough capacity, are the cards we are trying to move together as a group
            return CanPickupCards(srcPile, dstPile, numToBeMoved, triggerTips);
        }

        private bool CanPickupCards(Pile srcPile, Pile dstPile, int numToBeMoved, bool triggerTips)
        {
            // Repeated here because CanPickupCard calls this directly without going through
            // CanMoveCards.
            if (srcPile.Count < numToBeMoved || numToBeMoved < 1)
            {
                // Not enough cards present
                return false;
            }

            if (numToBeMoved > 1)
            {
                // If the user is attempting to pickup multiple cards, then those cards need to bear the proper relative
                // relationship to each other.  So basically they can be picked up if they themselves were stacked properly

                Card last_card = srcPile.NthFromTop(numToBeMoved);

                for (int i = numToBeMoved - 1; i > 0; i--)
                {
                    Card crd = srcPile.NthFromTop(i);

                    // A card with no colour can never be part of a multi-card run.
                    if ((crd.Color == last_card.Color) || (crd.Color == CardColor.None) || (last_card.Color == CardColor.None))
                    {
                        if (triggerTips == true)
                        {
                            if (OnTip != null)
                                OnTip(this, new TipEventArgs("Tips_FreeCell_MoveCards"));
                        }

                        return false;
                    }

                    if (last_card.ValueNum != crd.ValueNum + 1)
                    {
                        if (triggerTips == true)
                        {
                            if (OnTip != null)
                                OnTip(this, new TipEventArgs("Tips_FreeCell_MoveCards"));
                        }

                        return false;
                    }

                    last_card = crd;
                }
            }

            return true;
        }

        private bool TableauCanTakeCard(Pile tableau, Card card)
        {
            return TableauCanTakeCard(tableau, card, false);
        }

        private bool TableauCanTakeCard(Pile tableau, Card card, bool triggerTips)
        {
            if (tableau == null || card == null)
                return false;

            if (card.Value == CardValue.None)
                return false;

            if (tableau.Empty)
                return true;

            // Two colourless cards also compare equal here and get the same-colour tip.
            if (card.Color == tableau.Top.Color)
            {
                if (triggerTips == true)
                {
                    if (OnTip != null)
                        OnTip(this, new TipEventArgs("Tips_SameColor"));
                }

                return false;
            }

            if (tableau.Top.ValueNum != card.ValueNum + 1)
            {
                if (triggerTips == true)
                {
                    if (OnTip != null)
                        OnTip(this, new TipEventArgs("Tips_OutOfOrder"));
                }

                return false;
            }

            // Tent color can't be applied to the other card
            if (card.Color != CardColor.None && tableau.Top.Color != CardColor.None)
                return true;

            // Reached only when a colour is None. This rejection gives no tip.
            return false;
        }

        private bool FoundationCanTakeCard(Pile foundation, Card card)
        {
            return FoundationCanTakeCard(foundation, card, false);
        }

        private bool FoundationCanTakeCard(Pile foundation, Card card, bool triggerTips)
        {
            if (foundation == null || card == null)
                return false;

            // Cards without a value can't be played to a foundation
            if (card.Value == CardValue.None)
                return false;

            if (DoesFoundationSuitMatchCard(foundation, card))
            {
                // An empty foundation takes only the Ace of its suit. Otherwise the card must be
                // one rank above the current top.
                if (foundation.Empty && card.Value == CardValue.Ace)
                    return true;
                if (!foundation.Empty && (card.ValueNum == foundation.Top.ValueNum + 1))
                    return true;
            }

            if (triggerTips == true)
            {
                if (OnTip != null)
                    OnTip(this, new TipEventArgs("Tips_FoundationPile"));
            }

            return false;
        }

        private bool DoesFoundationSuitMatchCard(Pile pile, Card card)
        {
            // Foundations are matched by pile name, so these names must stay in step with Setup
            // and GetFoundationForCard.
            switch (pile.Name)
            {
                // Foundations are Clubs/Diamonds/Hearts/Spades
                case "Foundation0":
                    return (card.Suit == CardSuit.Club);
                case "Foundation1":
                    return (card.Suit == CardSuit.Diamond);
                case "Foundation2":
                    return (card.Suit == CardSuit.Heart);
                case "Foundation3":
                    return (card.Suit == CardSuit.Spade);
                default:
                    Debug.WriteLine("DoesFoundationSuitMatchCard: Can't find foundation");
                    break;
            }

            return false;
        }

        private Pile GetFoundationForCard(Card card)
        {
            switch (card.Suit)
            {
                case CardSuit.Club:
                    return CardSupply.GetPile("Foundation0");
                case CardSuit.Diamond:
                    return CardSupply.GetPile("Foundation1");
                case CardSuit.Heart:
                    return CardSupply.GetPile("Foundation2");
                // Any suit other than Club, Diamond or Heart maps to Foundation3.
                default:
                    return CardSupply.GetPile("Foundation3");
            }
        }


        /// <summary>
        /// Determines whether the given action is a legal move in this game.
        /// </summary>
        public bool IsActionAllowed(CardAction action, bool triggerTips)
        {

            // Only the first op is inspected, except that Undo and UndealPile count only when they
            // are the sole op.
            if (action == null || action.Ops == null || action.Ops.Count == 0)
            {
                return false;
            }

            CardOp op = action.Ops[0];

            // Undo counts as allowed only when it is the sole op in the action.
            if (action.Ops.Count == 1 && op.Opcode == CardOp.Op.Undo)
                return true; // undo can be dragged

            // NoOps are always allowed
            if (action.IsNoop())
                return true;

            if (action.Ops.Count == 1 && op.Opcode == CardOp.Op.UndealPile)
                return true; // undeal card can be dragged

            // Any other opcode, or any Move from a Foundation, to a Stock or between free cells,
            // falls through to false.
            if (op.Opcode == CardOp.Op.Move)
            {
                Pile srcPile = op.GetPile(CardOp.eMoveParams.Pile);
                Pile dstPile = op.GetPile(CardOp.eMoveParams.Dest);
                int numCards = op.GetNumber(CardOp.eMoveParams.NumCards);

                // For the regular drag case you shouldnt be combining two actions, so no need to validate for > 1 commands
                if (action.Ops.Count == 1)
                {
                    if (srcPile.Type == "Tableau" && dstPile.Type == "Tableau")
                    {
                        // Can 1 or more cards be moved from a tableau to another tableau
                        if (numCards >= 1 &&
                            srcPile.Count >= numCards &&
                            this.TableauCanTakeCard(dstPile, srcPile.NthFromTop(numCards), triggerTips) &&
                            this.CanMoveCards(srcPile, dstPile, numCards, triggerTips))
                        {
                            return true;
                        }
                    }

                    else if (srcPile.Type == "Tableau" && dstPile.Type == "Free")
                    {
                        // Can 1 card be moved from a tableau to a free cell
                        if (numCards == 1 &&
                            srcPile.Count >= numCards &&
                            dstPile.Empty)
                        {
                            return true;
                        }
                    }
                    else if (srcPile.Type == "Tableau" && dstPile.Type == "Foundation")
                    {
                        // Can 1 card be moved from a tableau to a foundation pile
                        if (numCards == 1 &&
                            srcPile.Count >= numCards &&
                            this.FoundationCanTakeCard(dstPile, srcPile.Top, triggerTips))
                        {
                            return true;
                        }
                    }
                    else if (srcPile.Type == "Free" && dstPile.Type == "Foundation")
                    {
                        if (numCards == 1 &&
                            srcPile.Count >= numCards &&
                            this.FoundationCanTakeCard(dstPile, srcPile.Top, triggerTips))
                        {
                            return true;
                        }
                    }

                    if (srcPile.Type == "Free" && dstPile.Type == "Tableau")
                    {
                        // Can 1 card be moved from a free cell to a tableau
                        if (numCards >= 1 &&
                            !srcPile.Empty &&
                            this.TableauCanTakeCard(dstPile, srcPile.Top, triggerTips))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        public bool CanAutoSolve()
        {
            return false;
        }

        public bool CanKeyboardFocusCard(Card card)
        {
            return CanPickupCard(card);
        }

        public bool CanPickupCard(Card card)
        {
            if (CardSupply.WaitingForBlockingAnimation)
                return false;

            if (card.Pile.Type == "Free")
            {
                return true;
            }

            // IGameAuthority.CanPickupCard means: potentially could pick up card, assuming valid destination pile
            if (card.Pile.Type == "Tableau")
            {
                // Only the run from this card to the top is checked. Capacity is not checked here
                // because there is no destination yet, so the null destination also counts every
                // empty tableau.
                int posFromEnd = card.Pile.GetCardPosFromEnd(card);

                if (this.CanPickupCards(card.Pile, null, posFromEnd, false))
                {
                    return true;
                }
            }

            return false;
        }

        public bool CanAcceptCards(Pile pile)
        {
            // Cards can be accepted by foundation and tableau piles, and by empty free cells

            if (pile.Type == "Foundation" || pile.Type == "Tableau")
            {
                return true;
            }

            if (pile.Type == "Free" && pile.Empty)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// True if the game has been completed
        /// </summary>
        public virtual bool IsGameWon()
        {
            // While animating, the game is never reported as won.
            if (CardSupply.WaitingForAnimation)
                return false;

            return CheckWin();
        }

        private bool CheckWin()
        {
            // Won only when every foundation holds all 13 cards of its suit.
            if (GetCompletedStacks() == 4)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Returns the score change for the given action.
        /// </summary>
        /// <param name="action"></param>
        /// <returns></returns>
        public virtual int GetScoreForAction(CardAction action)
        {
            // Only the first Move or Undo op decides the score. A Move to a non-foundation pile is
            // skipped, and the next op is checked.
            foreach (CardOp op in action.Ops)
            {
                if (op.Opcode == CardOp.Op.Move)
                {
                    // Score bonus: 250 for each successful card move to foundation
                    if (op.GetPile(CardOp.eMoveParams.Dest).Type == "Foundation")
                    {
                        // The bonus is 250 per action, not per card. An action whose first
                        // foundation move comes after an Undo op scores by the Undo.
                        return 250;
                    }
                }
                else if (op.Opcode == CardOp.Op.Undo)
                {
                    // Point loss is 100 for every undone operation
                    return -100 * op.GetNumber(CardOp.eUndoParams.NumOps);
                }
            }

            return 0;
        }

        /// <summary>
        /// This game has no timer score.
        /// </summary>
        /// <returns></returns>
        public int GetScoreForTimer(long currTimer, long prevTimer)
        {
            return 0;
        }

        public virtual int GetStartingTime()
        {
            return 0;
        }
        public int GetCompletedStacks()
        {
            int done_piles = 0;

            if (CardSupply.GetPile("Foundation0").Count == 13)
                done_piles++;
            if (CardSupply.GetPile("Foundation1").Count == 13)
                done_piles++;
            if (CardSupply.GetPile("Foundation2").Count == 13)
                done_piles++;
            if (CardSupply.GetPile("Foundation3").Count == 13)
                done_piles++;

            return (done_piles);
        }

        public int GetBonusScore(long totalTimer)
        {
            // With no bonus in game, winning score is simply the current game score
            return 0;
        }

        public int GetMaxScore()
        {
            return int.MaxValue;
        }

        public int GetMinScore()
        {
            return 0;
        }

        public int GetStartingScore()
        {
            return 0;
        }

        public virtual CardOp GetHint(bool cycle = false)
        {
            return GetHintInternal(cycle);
        }

        private CardOp GetHintInternal(Boolean cycle)
        {
            // Hints are added in priority order. Without cycle, the first hint of the earliest
            // category that finds any is returned. With cycle, every category is collected, and
            // the choice rotates through the full list.
            List<CardOp> hints = new List<CardOp>();

            Pile srcPile;
            Pile dstPile;

            // First lets see which rank of card the foundation piles need next
            // This will determine which cards we want to get to the top of the pile and hint the player to make those moves

            CardValue target_rank = CardValue.King;

            // Determine if the foundation piles are empty and what the arrangement looks like
            for (int i = 0; i < 4; i++)
            {
                srcPile = CardSupply.GetPile($"Foundation{i}");

                if (srcPile.Empty)
                {
                    target_rank = CardValue.Ace;
                    break;
                }

                // Track the lowest top card over all foundations
                if (srcPile.Top.Value + 1 < target_rank)
                {
                    target_rank = srcPile.Top.Value + 1;
                }
            }

            // The rest of the cycle starts are low priority, just let it reset
            if (!cycle && hints.Count > 0)
                return hints[0];

            // Move a card that can safely go to the foundation out of the free cell
            for (int i = 0; i < 4; i++)
            {
                srcPile = CardSupply.GetPile($"Free{i}");

                // A card of target_rank that is not yet on a foundation always fits its own suit's
                // foundation. That foundation's top is below target_rank, and target_rank is the
                // lowest next rank over all four, so the top is exactly one less. This is why the
                // destination is picked by suit without a FoundationCanTakeCard check.
                if (!srcPile.Empty && srcPile.Top.Value == target_rank)
                {
                    dstPile = GetFoundationForCard(srcPile.Top);

                    CardOp moveOp = new CardOp(CardSupply);
                    moveOp.Parse(new string[] { "MOVE", srcPile.Name, dstPile.Name, "1" }, 0);
                    hints.Add(moveOp);
                }
            }

            // The rest of the cycle starts are low priority, just let it reset
            if (!cycle && hints.Count > 0)
                return hints[0];

            // Move a card that can safely go to the foundation out of the tableau
            for (int i = 0; i < 8; i++)
            {
                srcPile = CardSupply.GetPile($"Tableau{i}");

                if (!srcPile.Empty && srcPile.Top.Value == target_rank)
                {
                    dstPile = GetFoundationForCard(srcPile.Top);

                    CardOp moveOp = new CardOp(CardSupply);
                    moveOp.Parse(new string[] { "MOVE", srcPile.Name, dstPile.Name, "1" }, 0);
                    hints.Add(moveOp);
                }
            }

            // The rest of the cycle starts are low priority, just let it reset
            if (!cycle && hints.Count > 0)
                return hints[0];

            // Moving a card from free cell to tableau
            for (int i = 0; i < 4; i++)
            {
                srcPile = CardSupply.GetPile($"Free{i}");

                if (!srcPile.Empty)
                {
                    for (int j = 0; j < 8; j++)
                    {
                        Card origCard = srcPile.Top;
                        Pile tableau = CardSupply.GetPile($"Tableau{j}");

                        if (this.TableauCanTakeCard(tableau, origCard)
                            && this.CanMoveCards(srcPile, tableau, 1))
                        {
                            // This operation is valid

                            CardOp moveOp = new CardOp(CardSupply);
                            moveOp.Parse(new string[] { "MOVE", srcPile.Name, tableau.Name, "1" }, 0);
                            hints.Add(moveOp);
                            // Each free cell contributes at most one hint: the lowest-numbered
                            // tableau that takes its card.
                            break;
                        }
                    }
                }
            }

            // The rest of the cycle starts are low priority, just let it reset
            if (!cycle && hints.Count > 0)
                return hints[0];


            // Lets suggest moving a stack or card in a tableau pile to another tableau:
            for (int i = 0; i < 8; i++)
            {
                srcPile = CardSupply.GetPile($"Tableau{i}");

                if (!srcPile.Empty)
                {
                    // Group sizes grow from 1. The first size that fails capacity or the run check
                    // ends the loop, since larger groups from the same pile would fail too.
                    for (int j = 1; j <= srcPile.Count; j++)
                    {
                        if (!this.CanMoveCards(srcPile, null, j))
                            break;

                        Card origCard = srcPile.NthFromTop(j);

                        for (int k = 0; k < 8; k++)
                        {
                            if (i != k)
                            {
                                Pile tableau = CardSupply.GetPile($"Tableau{k}");

                                // Capacity is checked again with the real destination, because the
                                // null-destination check above may allow more cards than this
                                // target does.
                                if (this.TableauCanTakeCard(tableau, origCard)
                                    && this.CanMoveCards(srcPile, tableau, j))
                                {
                                    // This operation is valid

                                    CardOp moveOp = new CardOp(CardSupply);
                                    moveOp.Parse(new string[] { "MOVE", srcPile.Name, tableau.Name, j.ToString() }, 0);
                                    hints.Add(moveOp);
                                    // For each group size only the first tableau that accepts it
                                    // is suggested.
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            // The rest of the cycle starts are low priority, just let it reset
            if (!cycle && hints.Count > 0)
                return hints[0];

            // Next candidates are tableau cards that can go to the foundation
            for (int i = 0; i < 8; i++)
            {
                srcPile = CardSupply.GetPile($"Tableau{i}");

                if (!srcPile.Empty)
                {
                    for (int j = 0; j < 4; j++)
                    {
                        dstPile = CardSupply.GetPile($"Foundation{j}");

                        if (this.FoundationCanTakeCard(dstPile, srcPile.Top))
                        {
                            // This operation is valid

                            CardOp moveOp = new CardOp(CardSupply);
                            moveOp.Parse(new string[] { "MOVE", srcPile.Name, dstPile.Name, "1" }, 0);
                            hints.Add(moveOp);
                        }
                    }
                }
            }

            // The rest of the cycle starts are low priority, just let it reset
            if (!cycle && hints.Count > 0)
                return hints[0];


            // Now looking for an open free pile for a less effective candidates for movement
            Pile freeCandidate = null;
            // Only the first empty free cell is offered as a parking spot.
            for (int i = 0; i < 4; i++)
            {
                srcPile = CardSupply.GetPile($"Free{i}");

                if (srcPile.Empty)
                {
                    freeCandidate = srcPile;
                    break;
                }
            }

            // If we found an open free pile now determine if the candidate is healthy, because if we just move all cards to the 
            // free piles indiscriminantly we will make the user manually order cards in the tableau or hit undo
            if (freeCandidate != null)
            {
                Pile candidate = null;
                int cardSize = int.MaxValue;

                for (int i = 0; i < 8; i++)
                {
                    srcPile = CardSupply.GetPile($"Tableau{i}");

                    if (!srcPile.Empty)
                    {
                        for (int j = 1; j <= srcPile.Count; j++)
                        {
                            // target_rank is the top card valid for all foundations
                            // if the card we are considering matches this card and is smaller than the current candidate then mark it
                            if (srcPile.NthFromTop(j).Value == target_rank && j < cardSize)
                            {
                                candidate = srcPile;
                                cardSize = j;
                                break;
                            }
                        }
                    }
                }

                // Having a pile selected, suggest moving its top card to the free cell
                if (candidate != null)
                {
                    CardOp moveOp = new CardOp(CardSupply);
                    moveOp.Parse(new string[] { "MOVE", candidate.Name, freeCandidate.Name, "1" }, 0);
                    hints.Add(moveOp);
                }
            }

            // The rest of the cycle starts are low priority, just let it reset
            if (!cycle && hints.Count > 0)
                return hints[0];

            // Do we have any entries in the hint list

            if (hints.Count > 0)
            {
                // If cycle is false we just return the first element no matter which state
                if (!cycle)
                {
                    return hints[0];
                }

                // If cycle is true then we need to return the next element after the last one shown or the first element if we are cycling
                if (cycle)
                {
                    if (_lastHint != null)
                    {
                        int idx = 0;

                        for (; idx < hints.Count; idx++)
                        {
                            // Matching relies on CardOp.Equals, since fresh ops are built on every
                            // call.
                            if (hints[idx].Equals(this._lastHint))
                            {
                                break;
                            }
                        }

                        // When the last hint was the final entry, or was not found (idx equals
                        // hints.Count), the rotation wraps to the first hint. With 3 hints and the
                        // last at index 2, index 0 is returned.
                        if (idx >= hints.Count - 1)
                        {
                            this._lastHint = hints[0];
                            return this._lastHint;
                        }
                        else
                        {
                            this._lastHint = hints[idx + 1];
                            return this._lastHint;
                        }
                    }
                    else
                    {
                        this._lastHint = hints[0];
                        return this._lastHint;
                    }
                }
            }


            // If we didnt return prior to hitting this point then we have nothing to suggest to the user
            return new CardOp(CardSupply);
        }

        /// <summary>
        /// Determines if the foundation piles have cards of color and value such that it is safe to play the card
        /// to the foundation without worrying about offering a desireable play later in the game
        /// </summary>
        /// <param name="card"></param>
        /// <returns></returns>
        private bool SafeToMoveToFoundation(Card card)
        {
            // If it is an ace or two then also safe
            if (card.Value == CardValue.Ace ||
                card.Value == CardValue.Two)
            {
                return true;
            }

            // Adding a card of a higher value is only safe if both foundations of the opposite color
            // are at least at this card value -1
            int num = 0;
            // A card above Two is safe only when both foundations of the opposite colour are at
            // least one rank below it. For example, a red 5 is safe once both black foundations
            // show a 4 or higher. An empty foundation has no Top and counts against safety.
            for (int i = 0; i < 4; i++)
            {
                Card itcard = CardSupply.GetPile($"Foundation{i}").Top;

                if (itcard != null)
                {
                    if (itcard.Color != card.Color && itcard.ValueNum >= (card.ValueNum - 1))
                        num++;
                }
            }

            return (num == 2);
        }

        // Returns a move of a card that can safely be played to a foundation, or null if there is none.
        public CardAction GetAutomaticMove()
        {
            MoveState cur_state = CurrentMoveState();
            // No automatic move is offered once the game is won or no moves remain.
            if (IsGameWon() || cur_state == MoveState.WillExhaustAllMoves || cur_state == MoveState.NoMoves)
                return null;

            Pile src_pile, dst_pile;

            // First lets see if any tableau pile tops can safely move to a foundation
            for (int i = 0; i < 8; i++)
            {
                src_pile = CardSupply.GetPile($"Tableau{i}");

                // Check foundations, move
                for (int j = 0; j < 4; j++)
                {
                    dst_pile = CardSupply.GetPile($"Foundation{j}");

                    // No empty-pile check is made here; FoundationCanTakeCard returns false for a
                    // null card. Tableau tops are tried before free cells, and the first safe move
                    // found is returned.
                    if (this.FoundationCanTakeCard(dst_pile, src_pile.Top) && this.SafeToMoveToFoundation(src_pile.Top))
                    {
                        CardAction action = new CardAction(CardSupply);
                        action.Parse(new string[] { "MOVE", src_pile.Name, dst_pile.Name, "1" }, 0);

                        return action;
                    }
                }
            }

            // Then lets see if any free pile tops can safely move to a foundation
            for (int i = 0; i < 4; i++)
            {
                src_pile = CardSupply.GetPile($"Free{i}");

                if (!src_pile.Empty)
                {
                    // Check foundations, move
                    for (int j = 0; j < 4; j++)
                    {
                        dst_pile = CardSupply.GetPile($"Foundation{j}");

                        if (this.FoundationCanTakeCard(dst_pile, src_pile.Top) && this.SafeToMoveToFoundation(src_pile.Top))
                        {
                            CardAction action = new CardAction(CardSupply);
                            action.Parse(new string[] { "MOVE", src_pile.Name, dst_pile.Name, "1" }, 0);

                            return action;
                        }
                    }
                }
            }

            // If we got this far there are no plays to the foundation that are safe, return null
            return null;
        }

        /// <summary>
        /// This method returns a status indicating whether the game 
        /// has any available moves.
        /// </summary>
        /// <returns></returns>
        public virtual MoveState CurrentMoveState()
        {
            // While cards are animating or the game is won, this reports a move so that no-moves
            // is not decided on a board that is still changing.
            if (CardSupply.WaitingForAnimation || IsGameWon())
            {
                // No automatic end of game move conditions are being detected here, because we have a FinishWin mechanism
                return MoveState.AtLeastOneMove;
            }

            Pile pile;

            // An empty free cell always allows a move
            for (int i = 0; i < 4; i++)
            {
                pile = CardSupply.GetPile($"Free{i}");

                if (pile.Count == 0)
                    return MoveState.AtLeastOneMove;
            }

            // An empty tableau always allows a move
            for (int i = 0; i < 8; i++)
            {
                pile = CardSupply.GetPile($"Tableau{i}");

                if (pile.Count == 0)
                    return MoveState.AtLeastOneMove;
            }

            // Can any card left in tableau go to foundation?
            for (int i = 0; i < 8; i++)
            {
                pile = CardSupply.GetPile($"Tableau{i}");

                if (!pile.Empty)
                {
                    // try to move to foundation
                    for (int j = 0; j < 4; j++)
                    {
                        if (FoundationCanTakeCard(CardSupply.GetPile($"Foundation{j}"), pile.Top))
                        {
                            return MoveState.AtLeastOneMove;
                        }
                    }
                }
            }

            // Can we move a tableau card to another tableau?
            for (int i = 0; i < 8; i++)
            {
                pile = CardSupply.GetPile($"Tableau{i}");

                if (!pile.Empty)
                {
                    Pile dest_pile;
                    for (int j = 0; j < 8; j++)
                    {
                        dest_pile = CardSupply.GetPile($"Tableau{j}");

                        // The same-pile case (j == i) is rejected by the colour check.
                        if (TableauCanTakeCard(dest_pile, pile.Top))
                        {
                            return MoveState.AtLeastOneMove;
                        }
                    }
                }
            }

            // Can we move the free cell card to a tableau pile?
            for (int i = 0; i < 4; i++)
            {
                pile = CardSupply.GetPile($"Free{i}");

                if (!pile.Empty)
                {
                    Pile dest_pile;
                    for (int j = 0; j < 8; j++)
                    {
                        dest_pile = CardSupply.GetPile($"Tableau{j}");

                        if (TableauCanTakeCard(dest_pile, pile.Top))
                        {
                            return MoveState.AtLeastOneMove;
                        }
                    }
                }
            }

            // Can the free cell card go to a foundation pile?
            for (int i = 0; i < 4; i++)
            {
                pile = CardSupply.GetPile($"Free{i}");

                if (!pile.Empty)
                {
                    // try to move to foundation
                    for (int j = 0; j < 4; j++)
                    {
                        if (FoundationCanTakeCard(CardSupply.GetPile($"Foundation{j}"), pile.Top))
                        {
                            return MoveState.AtLeastOneMove;
                        }
                    }
                }
            }

            return MoveState.NoMoves;
        }

        public void ResetNoMoreMovesState()
        {
        }

        #endregion IGameAuthority Members


        public void TriggerTip(TipEventArgs e)
        {
            if (OnTip != null)
                OnTip(this, e);
        }

        #region FreeCell-specific code

        public void OnRunAction(CardAction action, bool undo, bool triggerTips)
        {
            // Update free cell stat
            MaxCardsInCells = Math.Max(MaxCardsInCells, (4 - this.NumEmptyFreeCells()));

            // Update tableau count
            MaxCardsInTableau = Math.Max(MaxCardsInTableau, (this.MaxTableauSize()));
        }

        public virtual void OnRunSpecialAction(int tag, bool undo)
        {

        }

        public void OnGameOver(List<CardAction> fullActionList, List<CardAction> collapsedActionList)
        {

        }

        public void LaunchOptInAds()
        {
        }

        /// <summary>
        /// Generates seed data that can be used to replay a game via "Replay"
        /// </summary>
        /// <returns></returns>
        public DealData GenerateDealData()
        {
            // Generate an array as large as the number of cards in the game
            uint[] newDeck = new uint[CardSupply.Count];

            // The deal script will be a set of MOVE commands to move all the cards from the root to the exact piles and positions
            int currentIndex = 0;
            // Each pile's MOVE is prepended while its cards are appended to the deck. The finished
            // script lists Tableau0 first and Foundation3 last, while the deck array starts with
            // Foundation3's cards and ends with Tableau0's.
            String script = "";

            // Each pile's MOVE command is put in front of the script, so the piles are processed in reverse order:
            // Foundations first, then Free cells and finally Tableau
            ProcessDealDataForPile("Foundation3", ref newDeck, ref script, ref currentIndex);
            ProcessDealDataForPile("Foundation2", ref newDeck, ref script, ref currentIndex);
            ProcessDealDataForPile("Foundation1", ref newDeck, ref script, ref currentIndex);
            ProcessDealDataForPile("Foundation0", ref newDeck, ref script, ref currentIndex);

            ProcessDealDataForPile("Free3", ref newDeck, ref script, ref currentIndex);
            ProcessDealDataForPile("Free2", ref newDeck, ref script, ref currentIndex);
            ProcessDealDataForPile("Free1", ref newDeck, ref script, ref currentIndex);
            ProcessDealDataForPile("Free0", ref newDeck, ref script, ref currentIndex);

            ProcessDealDataForPile("Tableau7", ref newDeck, ref script, ref currentIndex);
            ProcessDealDataForPile("Tableau6", ref newDeck, ref script, ref currentIndex);
            ProcessDealDataForPile("Tableau5", ref newDeck, ref script, ref currentIndex);
            ProcessDealDataForPile("Tableau4", ref newDeck, ref script, ref currentIndex);
            ProcessDealDataForPile("Tableau3", ref newDeck, ref script, ref currentIndex);
            ProcessDealDataForPile("Tableau2", ref newDeck, ref script, ref currentIndex);
            ProcessDealDataForPile("Tableau1", ref newDeck, ref script, ref currentIndex);
            ProcessDealDataForPile("Tableau0", ref newDeck, ref script, ref currentIndex);

            // Add the BEGIN/END to the script and package up in a dict that can be fed to Replay
            script = "BEGIN " + script + "END";

            return new DealData(Pile.ConstructSeedFromDeck(newDeck, CardSupply.Count).ToString(), script);
        }

        // This xtra deal functionality is only supported with spider
        public void AddExtraDeals(int dealsCnt, bool logAction = true)
        {
        }

        // This wildcard functionality is only supported in canfield
        public void AddWildCard(bool logAction = true)
        {
        }

        public void ApplyCurrentOptInAdBonus(OptInAdBonusTypes bonusType)
        {

        }

        public System.Action WinSetAction { get; set; }

        /// <summary>
        /// Updates the deck and the deal script for the pile passed in tot he pile name
        /// </summary>
        /// <param name="pileName"></param>
        /// <param name="deck"></param>
        /// <param name="script"></param>
        /// <param name="currentIndex"></param>
        private void ProcessDealDataForPile(string pileName, ref uint[] deck, ref string script, ref int currentIndex)
        {
            Pile targetPile = CardSupply.GetPile(pileName);

            // Empty or missing piles add neither deck entries nor a MOVE, so the script never
            // moves 0 cards.
            if (targetPile != null && !targetPile.Empty)
            {
                foreach (Card card in targetPile.GetCards())
                {
                    deck[currentIndex++] = (uint)card.Sequence;
                }

                script = "MOVE Root " + pileName + " " + targetPile.Count + " " + script;
            }
        }

        // For automated testing, specify the deal to use at the deal level
        private const string DefaultDealScript = "BEGIN MOVE Root Stock 52 MOVE Stock Tableau0 1 MOVE Stock Tableau1 1 MOVE Stock Tableau2 1 MOVE Stock Tableau3 1 MOVE Stock Tableau4 1 MOVE Stock Tableau5 1 MOVE Stock Tableau6 1 MOVE Stock Tableau7 1 MOVE Stock Tableau7 1 MOVE Stock Tableau6 1 MOVE Stock Tableau5 1 MOVE Stock Tableau4 1 MOVE Stock Tableau3 1 MOVE Stock Tableau2 1 MOVE Stock Tableau1 1 MOVE Stock Tableau0 1 MOVE Stock Tableau0 1 MOVE Stock Tableau1 1 MOVE Stock Tableau2 1 MOVE Stock Tableau3 1 MOVE Stock Tableau4 1 MOVE Stock Tableau5 1 MOVE Stock Tableau6 1 MOVE Stock Tableau7 1 MOVE Stock Tableau7 1 MOVE Stock Tableau6 1 MOVE Stock Tableau5 1 MOVE Stock Tableau4 1 MOVE Stock Tableau3 1 MOVE Stock Tableau2 1 MOVE Stock Tableau1 1 MOVE Stock Tableau0 1 MOVE Stock Tableau0 1 MOVE Stock Tableau1 1 MOVE Stock Tableau2 1 MOVE Stock Tableau3 1 MOVE Stock Tableau4 1 MOVE Stock Tableau5 1 MOVE Stock Tableau6 1 MOVE Stock Tableau7 1 MOVE Stock Tableau7 1 MOVE Stock Tableau6 1 MOVE Stock Tableau5 1 MOVE Stock Tableau4 1 MOVE Stock Tableau3 1 MOVE Stock Tableau2 1 MOVE Stock Tableau1 1 MOVE Stock Tableau0 1 MOVE Stock Tableau0 1 MOVE Stock Tableau1 1 MOVE Stock Tableau2 1 MOVE Stock Tableau3 1 END";

        public void ForceDealScript(string script)
        {
            // Passing null restores the default deal.
            DealScript = script ?? DefaultDealScript;
        }

        #endregion
    }
}
