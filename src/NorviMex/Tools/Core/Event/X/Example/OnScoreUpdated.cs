/*
 * Example event carrying a score. Every instance shares one fixed key, so the parameterless
 * constructor is enough for subscribing.
 */
using UnityEngine;

namespace NorviMex.Tools.Core.Event.X.Example 
{
    [System.Serializable]
    public class OnScoreUpdated : CoreEvent
    {
        private static string key = "OnScoreUpdated";

        public int score;

        public OnScoreUpdated(int scr)
        {
            score = scr;
        }
        public OnScoreUpdated()
        {
        }

        public override string GetKey()
        {
            return key;
        }
    }
}
