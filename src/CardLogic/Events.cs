using System;

namespace Torrarex.CardLogic
{
    public delegate void OnTipEventHandler(object sender, TipEventArgs e);

    public delegate void OnBonusEffectEventHandler(object sender, EventArgs e);

    public delegate void OnAuthorityDealEventHanlder(object sender, EventArgs e);

    // A tip's resource name and the values to put into its text.
    public class TipEventArgs : EventArgs
    {
        public string Tip { get; private set; }

        public string[] Args { get; private set; }

        public TipEventArgs(string tip, string[] args = null)
        {
            Tip = tip;
            Args = args;
        }
    }

    // The data that replays a position: a seed for the supply's shuffle and the script that deals from it.
    public class DealData
    {
        public string Seed { get; private set; }

        public string Script { get; private set; }

        public DealData(string seed, string script)
        {
            Seed = seed;
            Script = script;
        }
    }
}
