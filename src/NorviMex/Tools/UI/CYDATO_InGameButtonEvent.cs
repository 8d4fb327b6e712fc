/*
 * Broadcasts a click on an in-game menu button as an event that carries the button's id, and can
 * hide the owning menu afterwards.
 */
using NorviMex.Tools.Core.Event;
using static NorviMex.Tools.Core.Event.Listener;
using UnityEngine.Events;
using UnityEngine;


namespace NorviMex.Tools.UI
{
    public class CYDATO_InGameButtonEvent : CYDATO_InGameEvent
    {
        public void Call()
        {
            // Every click goes out on the same channel, and each listener compares the id itself,
            // so this id must be the one that Initialize assigned.
            Get.Event.Trigger(new OnInGameButtonClic(id));
            if (_closeIngameMenuOnClick)
            {
                // _closeIngameMenuOnClick stays false until Initialize sets it together with
                // _manager, so this line is not reached before there is a manager.
                _manager.Hide();
            }
        }
    }

    [System.Serializable]
    public class OnInGameButtonClic : CoreEvent
    {
        public int id;
        public OnInGameButtonClic(int _id)
        {
            id = _id;
        }

        /// <summary>
        /// The key is the same for every instance, whatever its id, so all button clicks share one
        /// event channel.
        /// </summary>
        private static string key = "OnInGameButtonClic";
        public override string GetKey()
        {
            return key;
        }
    }
}
