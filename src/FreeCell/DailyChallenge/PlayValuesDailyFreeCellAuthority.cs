/*
 * Runs a daily FreeCell challenge that is won when enough foundation piles have reached a given
 * card value. The constructor parses a required count and a CardValue name. NumberPlayed counts
 * foundations whose top card is at least that value, and IsGameWon compares the count with
 * NumToPlay. GetHint gathers the sequence of every card of the target value in the tableau and
 * free cells into one "CHALLENGE" op.
 */
namespace Torrarex.Solitaire.FreeCell
{
    using Torrarex.CardLogic;
    using System;
    using System.Collections.Generic;
    using System.Linq;

	public class PlayValuesDailyFreeCellAuthority : IDailyFreeCellAuthority, IPlayValuesDailyAuthority
	{
        #region Constants

        public const String Key_NumToPlay = "NUMBERTOPLAY";
        public const String Key_ValueToPlay = "VALUETOPLAY";

        #endregion
		#region Fields

        Boolean _hasWon;
        Int32 NumToPlay;
        CardValue ValueToPlay;

		#endregion

		#region Properties

        public override ChallengeType ChallengeType
        {
            get { return ChallengeType.PlayValuesDaily; }
        }

	public CardValue Value { get { return ValueToPlay; } }

	public int NumberToPlay { get { return NumToPlay ; } }

        /// <summary>
        /// Relies on CardValue ordering: with ValueToPlay Five, foundations topped by 7H, 5S, 2D
        /// and one empty pile give 2.
        /// </summary>
        public int NumberPlayed
        {
            get
            {
                Int32 ret = 0;
                
                for(Int32 i = 0;i < 4;++i) 
                {
                    Pile p = CardSupply.GetPile(String.Format("Foundation{0}",i));
                    
                    if(!p.Empty && (p.Top.Value >= ValueToPlay)) 
                    {
                        ret++;
                    }
                }
                
                return ret;
            }
        }
		#endregion

		#region Ctor

        public PlayValuesDailyFreeCellAuthority(Dictionary<String, String> param)
            : base(param)
		{
            _hasWon = false;

            // Starts true, so missing keys or a null dictionary throw as well.
            Boolean throwException = true;

            if(param != null && param.ContainsKey(Key_NumToPlay) && param.ContainsKey(Key_ValueToPlay))
			{
                throwException = false;
                if (!Int32.TryParse(param[Key_NumToPlay], out NumToPlay))
                {
                    throwException = true;
                }
                // Ignores case; Enum.TryParse also accepts numeric strings.
                if (!Enum.TryParse<CardValue>(param[Key_ValueToPlay], true, out ValueToPlay))
                {
                    throwException = true;
                }
			}
            
            if(throwException)
            {
				throw new Exception("Invalid parameter passed in creating Daily Challenge");
			}
            
		}

		#endregion

		#region Standard Overrides

        public override Boolean Deal() 
        {
            // Clears the win flag for a new deal.
            _hasWon = false;
            
            return base.Deal();
            
        }

        public override Boolean IsGameWon() 
        {
            Int32 num = 0;
            
            if(!_hasWon) 
            {
                num = NumberPlayed;
            }
            
            // Won when the count reaches NumToPlay; a NumToPlay of 0 is won at once. The base move
            // limit is not applied here, but CurrentMoveState still applies it by calling this
            // override at MovesAllowed + 1.
            return _hasWon || !(num < NumToPlay);
        }

        public override CardOp GetHint(Boolean cycle = false)
        {
            List<CardOp> ops = new List<CardOp>();

            Pile tempPile;

            List<String> hintData = new List<string>();

            hintData.Add("CHALLENGE");

            // Unlike the single-card challenge, this adds every matching card in every tableau
            // pile, then always adds matching free-cell tops too.
            for(Int32 x = 7;x >= 0;--x)
            {
                tempPile = CardSupply.GetPile(string.Format("Tableau{0}", x));

                if(!tempPile.Empty)
                {
                    foreach(var c in tempPile.GetCards())
                    {
                        if(c.Value == ValueToPlay)
                        {
                            hintData.Add(c.Sequence.ToString());
                        }
                    }
                }
            } 

            for(Int32 i = 0; i < 4; ++i)
	        {
                tempPile = CardSupply.GetPile(string.Format("Free{0}", i));

                if(!tempPile.Empty)
                {
                    if(tempPile.Top.Value == ValueToPlay)
                    {
                        hintData.Add(tempPile.Top.Sequence.ToString());
                    }
                }
	        }
           
            // Hints only when at least one card of the value is still outside the foundations.
            if (hintData.Count > 1)
            {
                CardOp retOp = new CardOp(CardSupply);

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

    }
}
