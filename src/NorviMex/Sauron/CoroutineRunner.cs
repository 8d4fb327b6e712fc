using System;
using UnityEngine;

namespace NorviMex.Sauron
{
    /// <summary>
    /// Script and GameObject for Initialisation, exist during lifetime
    /// </summary>
    public class CoroutineRunner : MonoBehaviour
    {
        public Action action;

        public void Update()
        {
            if(action != null)
            {
                action?.Invoke();
                action = null;
            }
        }
    }
}
