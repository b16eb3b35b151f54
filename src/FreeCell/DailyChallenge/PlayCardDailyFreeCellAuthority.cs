/*
 * Runs a daily FreeCell challenge that is won when one named card sits on top of any foundation
 * pile. The constructor normalises the card name, and IsGameWon scans the four foundations,
 * setting cardPlayed on a match. NumberPlayed exposes that flag as 0 or 1. Without a match, the
 * base rule applies: four complete stacks within any move limit. GetHint builds a "CHALLENGE" op
 * carrying the target card's sequence number, searching the tableau first and the free cells only
 * as a fallback.
 */
namespace Torrarex.Solitaire.FreeCell
{
    using Torrarex.CardLogic;
    using System;
    using System.Collections.Generic;
    using System.Linq;

	public class PlayCardDailyFreeCellAuthority : IDailyFreeCellAuthority, IPlayCardDailyAuthority
	{
		#region Constants

		public const String Key_CardToPlay = "CARDTOPLAY";

		#endregion

		#region Fields

		String CardToPlay;
		Boolean cardPlayed;

		#endregion

		#region Properties

        public override ChallengeType ChallengeType
        {
            get { return ChallengeType.PlayCardDaily ;}
        }

        public int NumberPlayed
        {
            get
            {
                return cardPlayed ? 1 : 0;
            }
        }

		#endregion

		#region Ctor

        public PlayCardDailyFreeCellAuthority(Dictionary<String, String> param)
            : base(param)
		{
			if(param != null && param.ContainsKey(Key_CardToPlay))
			{
                // GetCardValue maps a two-digit rank to the 'T' form, so "10h" becomes "TH".
                CardToPlay = GetCardValue(param[Key_CardToPlay].ToUpperInvariant());
			}
			else
			{
				throw new Exception("Invalid parameter passed in creating Daily Challenge");
			}
		}

		#endregion

		#region Standard Overrides

        public override Boolean IsGameWon()
        {
            Pile p = null;

            // Checks piles Foundation0 to Foundation3.
            for (int i = 0; i < 4; ++i)
            {
                p = CardSupply.GetPile(string.Format("Foundation{0}", i));

                if(!p.Empty)
                {
                    // Only the top card is compared, so a target already covered on a foundation
                    // no longer matches here.
                    if(p.Top.ToString().Equals(CardToPlay))
                    {
                        cardPlayed = true;
                        return true;
                    }
                }

            }

            // Falls through to the four-stacks rule, including the move limit.
            return base.IsGameWon();
        }
        
        public override CardOp GetHint(Boolean cycle = false)
        {
            List<CardOp> ops = new List<CardOp>();

            Pile tempPile;

            List<String> hintData = new List<string>();

            hintData.Add("CHALLENGE");

            // Scans Tableau7 down to Tableau0, recording at most one matching card per pile.
            for(Int32 x = 7;x >= 0;--x)
            {
                tempPile = CardSupply.GetPile(string.Format("Tableau{0}", x));

                if(!tempPile.Empty)
                {
                    foreach(var c in tempPile.GetCards())
                    {
                        if(c.ToString().Equals(CardToPlay))
                        {
                            hintData.Add(c.Sequence.ToString());

                            break;
                        }
                    }
                }
            } 

            // Free cells are searched only when the tableau gave nothing, and only each cell's top
            // card is checked.
            if(hintData.Count <= 1)
            {
                for(Int32 i = 0; i < 4; ++i)
	            {
                    tempPile = CardSupply.GetPile(string.Format("Free{0}", i));

                    if(!tempPile.Empty)
                    {
                        if(tempPile.Top.ToString().Equals(CardToPlay))
                        {
                            hintData.Add(tempPile.Top.Sequence.ToString());

                            break;
                        }
                    }
	            }
            }
           
            // A count above 1 means at least one sequence follows the "CHALLENGE" marker.
            if (hintData.Count > 1)
            {
                CardOp retOp = new CardOp(CardSupply);

                // The marker and the sequences are parsed from index 0 into a single op.
                retOp.Parse(hintData.ToArray(),0);

                ops.Add(retOp);
            }

            if (ops.Count > 0)
            {
                return ops[0];
            }

            return new CardOp(CardSupply);
        }
        

		#endregion

		#region Helper Methods

		/// <summary>
		/// Expects at least two characters: for "10H" the prefix "10" parses as a number, giving
		/// "TH", while for "QS" the prefix "QS" fails and the string is returned unchanged.
		/// </summary>
		String GetCardValue(String card)
		{
			if(Int32.TryParse(card.Substring(0,2),out _))
			{
				return "T"+card[card.Length-1];
			}
					
			return card; 
		}

		#endregion
	}
}
