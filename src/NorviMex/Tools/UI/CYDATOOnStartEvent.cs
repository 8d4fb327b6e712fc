/*
 * Relays the OnStartClic event from Get.Event to the inspector-assigned onStartClic UnityEvent. It
 * subscribes in OnEnable and unsubscribes in OnDisable.
 */
using NorviMex.Tools.Core;
using UnityEngine.Events;
using UnityEngine;

namespace NorviMex.Tools.UI
{
    public class CYDATOOnStartEvent : MonoBehaviour
    {
        public UnityEvent onStartClic;

        void OnEnable()
        {
            Get.Event.AddListener<OnStartClic>(new OnStartClic(), StartEvent);
        }

        void OnDisable()
        {
            // Removal is skipped when Get.IsEventInstanciated is false, so OnDisable reads
            // Get.Event only while that flag is set.
            if (Get.IsEventInstanciated)
            {
                Get.Event.RemoveListener<OnStartClic>(new OnStartClic(), StartEvent);
            }
        }

        void StartEvent(OnStartClic startClicInfo)
        {
            onStartClic.Invoke();
        }
    }
}
