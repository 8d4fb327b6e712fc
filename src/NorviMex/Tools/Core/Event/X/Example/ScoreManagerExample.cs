/*
 * Example publisher: it keeps a running total and, after each addition, triggers OnScoreUpdated
 * synchronously with the new total.
 */
using UnityEngine;

namespace NorviMex.Tools.Core.Event.X.Example
{
    public class ScoreManagerExample : MonoBehaviour
    {
        private int score;
        void Start()
        {
            AddScore(100);
        }

        public void AddScore(int value)
        {
            score += value;
            Get.Event.Trigger(new OnScoreUpdated(score));
        }
    }
}
