/*
 * Runs a plain daily challenge that only reports SolveGameDaily and keeps the base rules: four
 * complete foundations within any move limit.
 */
using System;
using System.Collections.Generic;
using Torrarex.CardLogic;

namespace Torrarex.Solitaire.FreeCell
{
	public class SolveGameDailyFreeCellAuthority : IDailyFreeCellAuthority
	{
        #region Properties

        public override ChallengeType ChallengeType
        {
            get { return ChallengeType.SolveGameDaily; }
        }

        #endregion

        #region Ctor
        /// <summary>
        /// The parameter goes to the base constructor, which does not read it, so no keys are
        /// required.
        /// </summary>
        public SolveGameDailyFreeCellAuthority(Dictionary<String, String> param)
            : base(param)
		{
		}

        #endregion

    }
}
