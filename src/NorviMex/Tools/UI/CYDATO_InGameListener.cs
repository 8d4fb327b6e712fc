/*
 * While enabled, marks its id as active in CYDATO_InGameEvent, so the menu entry with that id is
 * shown only during that time.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;


namespace NorviMex.Tools.UI
{
    public class CYDATO_InGameListener : MonoBehaviour
    {
        /// <summary>
        /// Values that were saved under the old field name buttonID still load into id.
        /// </summary>
        [FormerlySerializedAs("buttonID")]
        public int id;

        protected virtual void OnEnable()
        {
            CYDATO_InGameEvent.AddActiveID(id);
        }

        protected virtual void OnDisable()
        {
            CYDATO_InGameEvent.RemoveActiveID(id);
        }
    }
}
