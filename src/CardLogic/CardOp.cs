using System;
using System.Collections.Generic;
using System.Linq;

namespace Torrarex.CardLogic
{
    // One step of an action: MOVE <from pile> <to pile> <count>, UNDO <count>, or CHALLENGE <sequence> …
    public class CardOp
    {
        public enum Op
        {
            Ignore,
            Move,
            Undo,
            UndealPile,
            Done,
            Challenge
        }

        public enum eMoveParams
        {
            Pile,
            Dest,
            NumCards,
            ToPile = Dest,
            ToPileIndex = NumCards
        }

        public enum eUndoParams
        {
            NumOps
        }

        private readonly Supply _supply;

        // The words after the opcode.
        private readonly List<string> _params = new List<string>();

        // A new op is Ignore: the "no hint" answer.
        public Op Opcode { get; private set; }

        public CardOp(Supply supply)
        {
            _supply = supply;
        }

        #region Parameters

        // The move's pile, or null where the op is no move.
        public Pile GetPile(eMoveParams param)
        {
            return Opcode == Op.Move ? _supply.GetPile(_params[(int)param]) : null;
        }

        public int GetNumber(eMoveParams param)
        {
            return int.Parse(_params[(int)param]);
        }

        public int GetNumber(eUndoParams param)
        {
            return int.Parse(_params[(int)param]);
        }

        #endregion

        #region Text

        // Reads one op from words[index] on, and returns the index after it.
        public int Parse(string[] words, int index)
        {
            int count;

            switch (words[index])
            {
                case "MOVE":
                    Opcode = Op.Move;
                    count = 3;
                    break;
                case "UNDO":
                    Opcode = Op.Undo;
                    count = 1;
                    break;
                case "CHALLENGE":
                    Opcode = Op.Challenge;
                    count = words.Skip(index + 1).TakeWhile(w => w != "END").Count();
                    break;
                default:
                    throw new FormatException("Unknown op: " + words[index]);
            }

            _params.Clear();
            _params.AddRange(words.Skip(index + 1).Take(count));

            return index + 1 + count;
        }

        // The op as its words, e.g. "MOVE Tableau3 Foundation0 1".
        public override string ToString()
        {
            return string.Join(" ", new[] { Opcode.ToString().ToUpperInvariant() }.Concat(_params));
        }

        public override bool Equals(object obj)
        {
            return obj is CardOp && obj.ToString() == ToString();
        }

        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }

        #endregion
    }
}
