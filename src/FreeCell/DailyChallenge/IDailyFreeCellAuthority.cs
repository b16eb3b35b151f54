/*
 * Serves as the abstract base for FreeCell daily challenges, adding an optional move limit, an
 * optional countdown timer, deck seeds and a challenge type on top of FreeCellAuthority. With a
 * limit set, GetScoreForAction tags each qualifying action, and OnRunSpecialAction adds or removes
 * one counted move on each call. IsGameWon and CurrentMoveState then compare TotalMoves with
 * MovesAllowed + 1. Deal resets the count and seeds the deck from the first seed, and hints are
 * switched off by returning an empty CardOp.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torrarex.CardLogic;

namespace Torrarex.Solitaire.FreeCell
{
    public abstract class IDailyFreeCellAuthority : FreeCellAuthority, IDailyAuthority
    {
        #region Fields

        private Int32 _movesAllowed;
        private Int32 _startingTime;
        /// <summary>
        /// A high bit that stays clear of the low tag bits, such as 1, that subclasses use.
        /// </summary>
        const Int32 TagMoveperformed = 1 << 30;

        #endregion

        #region Properties

        public Int32 MovesAllowed
        {
            get
            {
                return _movesAllowed;
            }
            set
            {
                _movesAllowed = value;
            }
        }

        /// <summary>
        /// A starting time of zero means no timer.
        /// </summary>
        public Boolean TimerEnabled
        {
            get { return _startingTime != 0; }
        }

        public TimeSpan StartingTime
        {
            get
            {
                return new TimeSpan(0, 0, _startingTime);
            }
            set
            {
                // The cast truncates, so 90.7 seconds is stored as 90; the countdown flag on
                // CardSupply follows, and zero turns it off.
                _startingTime = (Int32)value.TotalSeconds;
                CardSupply.IsTimerCountdown = _startingTime != 0;
            }
        }

        public virtual ChallengeType ChallengeType
        {
            get { return ChallengeType.Daily; }
        }

		public List<String> DeckSeeds { get; set; }

		public override Boolean IsChallenge
		{
			get { return true;}
		}

		public Int32 TotalMoves {get; private set;}

        #endregion

        #region Ctor

        /// <summary>
        /// The parameter is not read here, because subclasses parse their own keys; zero limit and
        /// zero time mean no move cap and no timer.
        /// </summary>
        public IDailyFreeCellAuthority(Object param)
        {
            MovesAllowed = 0;

			TotalMoves = 0;

			_startingTime = 0;

			DeckSeeds = new List<string>();
        }

        #endregion

		#region IGameAuthority Methods

        public override Int32 GetStartingTime()
        {
            return _startingTime;
        }
        
	public override Int32 GetScoreForAction(CardAction action)
	{
	    // MovesAllowed and the undo count do not depend on op, so this tags when a limit is set,
	    // the action reports no undos, and at least one op is neither Ignore nor Done.
	    if (action.Ops.Any(op => MovesAllowed > 0 && action.GetActionUndoCount() == 0 && op.Opcode != CardOp.Op.Ignore && op.Opcode != CardOp.Op.Done))
	    {
		action.Tag |= TagMoveperformed;
	    }
	    
	    return base.GetScoreForAction(action);
	}

	public override void OnRunSpecialAction(Int32 tag, Boolean undo)
	{
	    // Counts every call while a limit is set, with undo taking one move back.
	    if(MovesAllowed > 0) TotalMoves += (undo ? -1 : 1);
	    
	    base.OnRunSpecialAction(tag, undo);
	}

	public override Boolean IsGameWon()
	{
	    // With MovesAllowed 10, a finished board still wins at up to 11 counted moves.
	    return MovesAllowed > 0 ? (CheckWin() && TotalMoves <= (MovesAllowed + 1)) : CheckWin();
	}

	private Boolean CheckWin()
	{
	    // Four completed foundation stacks is the only win condition checked here.
	    if (GetCompletedStacks() == 4)
	    {
		return true;
	    }
	    
	    return false;
	}

        public override MoveState CurrentMoveState()
        {
            // For example, with MovesAllowed 10, 12 moves is lost and 11 moves is won only if
            // IsGameWon holds. IsGameWon dispatches to the subclass override, so its goal decides.
            if (MovesAllowed > 0)
            {
                if (TotalMoves > (MovesAllowed + 1))
                {
                    return MoveState.GameLost;
                }
                if (TotalMoves == (MovesAllowed + 1))
                {
                    return IsGameWon() ? MoveState.GameWon : MoveState.GameLost;
                }
            }

            return base.CurrentMoveState();
        }

	public override CardOp GetHint(Boolean cycle = false)
	{
	    // An empty CardOp serves as "no hint" for every daily challenge that does not override
	    // this.
	    return new CardOp(CardSupply);
	}

		#endregion

	#region IGameAuthority overrides

	public override Boolean Deal()
	{
		TotalMoves = 0;

		// Only the first seed is used; an empty list leaves CardSupply's current seed in place.
		if(DeckSeeds.Count > 0)
		{
			CardSupply.DeckSeed = DeckSeeds[0];
		}

		return base.Deal();
	}

	/// <summary>
	/// Stores the script in the inherited DealScript used by the deal.
	/// </summary>
	public void SetDealScript(String script) { DealScript = script; }
	public void SetNumBoardsCompleted(Int32 numBoards) { }

	#endregion
        
    }
}
