/*
 * Example subscriber: it registers a handler for OnScoreUpdated on wake, writes each received
 * score into a UI text, and unregisters on destroy.
 */
using UnityEngine;
using UnityEngine.UI;

namespace NorviMex.Tools.Core.Event.X.Example
{
    public class InterfaceManagerExample : MonoBehaviour
    {
        public Text displayScore;
        void Awake()
        {
            Get.Event.AddListener(new OnScoreUpdated(), ScoreUpdated);
        }

        private void OnDestroy()
        {
            // Checking first avoids the Instance getter creating a fresh manager while objects are
            // being torn down.
            if(UnitySingleton<EventManager>.IsInstanciated)
            Get.Event.RemoveListener(new OnScoreUpdated(), ScoreUpdated);
        }
        private void ScoreUpdated(OnScoreUpdated _event)
        {
            displayScore.text = _event.score.ToString();
        }
    }
}
