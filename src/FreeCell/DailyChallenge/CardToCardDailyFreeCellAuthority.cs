/*
 * Runs a daily FreeCell challenge whose goal is to place one named card directly on top of another
 * named card in a tableau pile. GetScoreForAction checks each move into a tableau pile and sets a
 * tag bit on the action when the goal pair forms there. OnRunSpecialAction later turns that bit
 * into GoalCompleted, and IsGameWon reports it once no animation is pending. Deal clears the flag.
 * CurrentMoveState reports a bad game when the base rules see a finished board but the goal was
 * never met.
 */
namespace Torrarex.Solitaire.FreeCell
{
    using Torrarex.CardLogic;
    using System;
    using System.Collections.Generic;

    public class CardToCardDailyFreeCellAuthority : IDailyFreeCellAuthority
    {
        #region Constants

        private const string Key_StackCard = "STACKCARD";
        private const string Key_BaseCard = "BASECARD";

        #endregion

        #region Fields

        /// <summary>
        /// Becomes true only through TAG_CARDPLACED in OnRunSpecialAction, and is reset by the
        /// constructor and Deal.
        /// </summary>
        private bool GoalCompleted;
        private string BaseCard;
        private string StackCard;

        #endregion

        #region Properties

        public override ChallengeType ChallengeType
        {
            get { return ChallengeType.CardToCardDaily; }
        }

        #endregion

        #region Ctor

        public CardToCardDailyFreeCellAuthority(Dictionary<String, String> param)
            : base(param)
        {
            GoalCompleted = false;
            // Both keys are required, and the card names are upper-cased before being compared
            // with each card's ToString text.
            if (param != null && param.ContainsKey(Key_StackCard) && param.ContainsKey(Key_BaseCard))
            {
                StackCard = param[Key_StackCard].ToUpperInvariant();
                BaseCard = param[Key_BaseCard].ToUpperInvariant();
            }
            else
            {
                throw new Exception("Invalid parameter passed in creating Daily Challenge");
            }
        }

        #endregion

        #region Standard Overrides

        #region IGameAuthority override

        public override bool Deal()
        {
            // Clears the goal so a redeal starts the challenge over.
            GoalCompleted = false;
            return base.Deal();
        }

        #endregion

        #region IScoringAuthority override
        /// <summary>
        /// Bit 1 does not overlap the base class's 1 &lt;&lt; 30 move tag, so both can sit on the
        /// same action.Tag.
        /// </summary>
        private const int TAG_CARDPLACED = 1;

        public override int GetScoreForAction(CardAction action)
        {
            foreach (var op in action.Ops)
            {
                var pile = op.GetPile(CardOp.eMoveParams.ToPile);

                // The Count check keeps NthFromTop(ToPileIndex) inside the pile; with index 0 the
                // moved top card must be StackCard and the card beneath it BaseCard.
                if (op.Opcode == CardOp.Op.Move && pile.Type.Equals("Tableau") && pile.Count > op.GetNumber(CardOp.eMoveParams.ToPileIndex))
                {
                    if (pile.NthFromTop(op.GetNumber(CardOp.eMoveParams.ToPileIndex)).ToString().Equals(StackCard))
                    {
                        if (pile.NthFromTop(op.GetNumber(CardOp.eMoveParams.ToPileIndex) + 1).ToString().Equals(BaseCard))
                        {
                            action.Tag |= TAG_CARDPLACED;

                            // Stops at the first matching op, but base scoring still runs for the
                            // whole action.
                            break;
                        }
                    }
                }
            }

            return base.GetScoreForAction(action);
        }

        #endregion

        #region IUIAuthority override

        public override void OnRunSpecialAction(int tag, bool undo)
        {
            // The flag is set whenever the bit is present, whatever the value of undo.
            if ((tag & TAG_CARDPLACED) != 0)
            {
                GoalCompleted = true;
            }
            base.OnRunSpecialAction(tag, undo);
        }

        public override bool IsGameWon()
        {
            // A pending animation holds back the win even after the goal is met.
            return !CardSupply.WaitingForAnimation && GoalCompleted;
        }

        #endregion

        #region IPlayAuthority override

        public override MoveState CurrentMoveState()
        {
            // base.IsGameWon means all four foundations are complete; clearing the board without
            // ever forming the pair counts as BadGame.
            if (!IsGameWon() && base.IsGameWon())
            {
                return MoveState.BadGame;
            }
            else
            {
                return base.CurrentMoveState();
            }
        }

        #endregion

        #endregion
    }
}
