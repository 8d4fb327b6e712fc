/*
 * Runs a UnityEvent when a button click carrying its own id is broadcast. While enabled, it is
 * subscribed to click events, and through the base class its id is marked active so the matching
 * button is shown.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using NorviMex.Tools.Core.Event;
using static NorviMex.Tools.Core.Event.Listener;

namespace NorviMex.Tools.UI
{
    public class CYDATO_InGameButtonListener : CYDATO_InGameListener
    {
        public UnityEvent onTriggered;

        protected override void OnEnable()
        {
            base.OnEnable();
            // GetKey ignores the id, so the 0 here does not limit which clicks arrive; Called does
            // the filtering.
            Get.Event.AddListener<OnInGameButtonClic>(new OnInGameButtonClic(0), Called);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            if (Get.IsEventInstanciated)
            {
                Get.Event.RemoveListener<OnInGameButtonClic>(new OnInGameButtonClic(0), Called);
            }
        }

        private void Called(OnInGameButtonClic buttonInfo)
        {
            // With two buttons whose ids are 2 and 5, a click on 5 reaches this listener too, but
            // it only fires when its own id is 5.
            if (buttonInfo.id == id)
            {
                onTriggered.Invoke();
            }
        }
    }
}
