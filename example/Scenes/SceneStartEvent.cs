using UnityEngine;
using UnityEngine.Events;

namespace NorviMex.Example
{
    /// <summary>
    /// What a built scene does at its start with the calls wired in its inspector (e.g. telling CYDATO the
    /// platform the build targets): a UnityEvent fired on Start.
    /// </summary>
    public class SceneStartEvent : MonoBehaviour
    {
        public UnityEvent onStart = new UnityEvent();

        private void Start()
        {
            onStart.Invoke();
        }
    }
}
