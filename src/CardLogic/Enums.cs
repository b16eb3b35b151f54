namespace Torrarex.CardLogic
{
    // None shares Blank's value, so that enumerating the values finds 13 real ones besides it.
    public enum CardValue
    {
        Blank = 0,
        None = Blank,
        Ace,
        Two,
        Three,
        Four,
        Five,
        Six,
        Seven,
        Eight,
        Nine,
        Ten,
        Jack,
        Queen,
        King
    }

    // In the order of the classic numbered deals.
    public enum CardSuit
    {
        Blank,
        Club,
        Diamond,
        Heart,
        Spade
    }

    public enum CardColor
    {
        None,
        Red,
        Black
    }

    public enum MoveState
    {
        AtLeastOneMove,
        NoMoves,
        WillExhaustAllMoves,
        GameWon,
        GameLost,
        BadGame
    }

    public enum ChallengeType
    {
        Daily,
        SolveGameDaily,
        PlayCardDaily,
        PlayValuesDaily,
        CardToCardDaily
    }

    // Ad bonuses belong to an ad service that is not part of this library.
    public enum OptInAdBonusTypes
    {
        None
    }
}
