using System;
using System.Collections.Generic;

namespace Torrarex.CardLogic
{
    // The rules of a game, as the supply calls them while it runs actions.
    public interface IGameAuthority
    {
        int GetScoreForAction(CardAction action);

        void OnRunAction(CardAction action, bool undo, bool triggerTips);

        void OnRunSpecialAction(int tag, bool undo);
    }

    // Animation belongs to a front end; the supply only holds one where a front end sets it.
    public interface ICardAnimator
    {
        void BeginShuffleAnimation();
    }

    // What a front end sets and reads on any daily challenge.
    public interface IDailyAuthority
    {
        ChallengeType ChallengeType { get; }

        int MovesAllowed { get; set; }

        TimeSpan StartingTime { get; set; }

        bool TimerEnabled { get; }

        List<string> DeckSeeds { get; set; }

        int TotalMoves { get; }

        void SetDealScript(string script);

        void SetNumBoardsCompleted(int numBoards);
    }

    public interface IPlayCardDailyAuthority
    {
        int NumberPlayed { get; }
    }

    public interface IPlayValuesDailyAuthority
    {
        CardValue Value { get; }

        int NumberToPlay { get; }

        int NumberPlayed { get; }
    }
}
