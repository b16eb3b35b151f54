using System;
using System.Collections.Generic;
using System.Linq;

namespace Torrarex.CardLogic
{
    // What a player or a script does in one go: one or more ops, run and undone together.
    public class CardAction
    {
        private readonly Supply _supply;

        public List<CardOp> Ops { get; private set; }

        // Bits that the authority sets while it scores the action.
        public int Tag { get; set; }

        public CardAction(Supply supply)
        {
            _supply = supply;
            Ops = new List<CardOp>();
        }

        // Reads ops up to "END" or the last word, and returns the index after.
        public int Parse(string[] words, int index)
        {
            while (index < words.Length && words[index] != "END")
            {
                CardOp op = new CardOp(_supply);
                index = op.Parse(words, index);
                Ops.Add(op);
            }

            return Math.Min(index + 1, words.Length);
        }

        public bool IsNoop()
        {
            return Ops.All(op => op.Opcode == CardOp.Op.Ignore);
        }

        // How many actions this one takes back.
        public int GetActionUndoCount()
        {
            return Ops.Where(op => op.Opcode == CardOp.Op.Undo).Sum(op => op.GetNumber(CardOp.eUndoParams.NumOps));
        }

        // Runs each BEGIN … END block of the script as one action.
        public static void RunActions(Supply supply, string script)
        {
            string[] words = script.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            int index = 0;

            while (index < words.Length)
            {
                if (words[index] != "BEGIN")
                {
                    throw new FormatException("Expected BEGIN: " + words[index]);
                }

                CardAction action = new CardAction(supply);
                index = action.Parse(words, index + 1);
                supply.RunAction(action);
            }
        }
    }
}
