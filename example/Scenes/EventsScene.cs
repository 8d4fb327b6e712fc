using NorviMex.Tools.Core.Event.X.Example;
using UnityEngine;
using UnityEngine.UI;

namespace NorviMex.Example
{
    public static partial class Scenes
    {
        /// <summary>001's event demo: the score manager triggers, the interface manager shows the score.</summary>
        private static void BuildEvents()
        {
            GameObject canvas = Create("Canvas");
            Text score = Create("Score", canvas.transform).AddComponent<Text>();
            Create("InterfaceManager").AddComponent<InterfaceManagerExample>().displayScore = score;
            Create("ScoreManager").AddComponent<ScoreManagerExample>();
        }
    }
}
