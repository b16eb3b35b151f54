namespace Torrarex.CardLogic
{
    public class Card
    {
        private const string ValueLetters = "A23456789TJQK";
        private const string SuitLetters = "CDHS";

        public CardValue Value { get; private set; }

        public CardSuit Suit { get; private set; }

        // The card's number within its supply; the shuffle and the replay data tell cards apart by it.
        public int Sequence { get; private set; }

        // The pile the card lies in now.
        public Pile Pile { get; internal set; }

        public int ValueNum
        {
            get { return (int)Value; }
        }

        public CardColor Color
        {
            get
            {
                switch (Suit)
                {
                    case CardSuit.Club:
                    case CardSuit.Spade:
                        return CardColor.Black;
                    case CardSuit.Diamond:
                    case CardSuit.Heart:
                        return CardColor.Red;
                    default:
                        return CardColor.None;
                }
            }
        }

        // FreeCell plays one deck, so the supply and the deck number are not kept.
        public Card(Supply supply, CardValue value, CardSuit suit, int deck, int sequence)
        {
            Value = value;
            Suit = suit;
            Sequence = sequence;
        }

        // The value's letter and the suit's, e.g. "TH".
        public override string ToString()
        {
            return $"{ValueLetters[ValueNum - 1]}{SuitLetters[(int)Suit - 1]}";
        }
    }
}
