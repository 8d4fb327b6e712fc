/*
 * Shows an in-game menu entry only while at least one enabled listener claims its id. Listeners
 * call AddActiveID and RemoveActiveID, which keep ActiveEvents as one list entry per enabled
 * listener and switch on or off the GameObject of the first registered entry that has the id. Each
 * entry adds itself to InGameEvents in Awake, and hides itself on enable if its id is not active.
 * Initialize gives it its id, manager, close flag and label, and the label is written again
 * whenever the language changes.
 */
using System.Collections.Generic;
using NorviMex.Tools.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace NorviMex.Tools.UI
{
    public class CYDATO_InGameEvent : MonoBehaviour
    {
        public static List<CYDATO_InGameEvent> InGameEvents = new List<CYDATO_InGameEvent>();
        public static List<int> ActiveEvents = new List<int>();

        public int id;
        public Text text;

        protected UIIngameManager _manager;
        protected LanguageCode _textCode;
        protected bool _closeIngameMenuOnClick;

        public static void AddActiveID(int id)
        {
            // Duplicates are kept: two listeners with id 3 add 3 twice, so when one of them is
            // disabled a single 3 still remains.
            ActiveEvents.Add(id);

            foreach (var evt in InGameEvents)
            {
                if (evt.id == id)
                {
                    evt.gameObject.SetActive(true);
                    // Only the first registered entry with this id is switched on; any later
                    // entries that share the id are left as they are.
                    return;
                }
            }
        }

        public static void RemoveActiveID(int id)
        {
            ActiveEvents.Remove(id);
            if (ActiveEvents.Contains(id))
            {
                return; // another listener of this id is still enabled
            }

            foreach (var evt in InGameEvents)
            {
                if (evt.id == id)
                {
                    evt.gameObject.SetActive(false);
                    return;
                }
            }
        }

        void Awake()
        {
            InGameEvents.Add(this);
        }

        void OnEnable()
        {
            if (!ActiveEvents.Contains(id))
            {
                // An entry whose id nobody has claimed hides itself here, and it stays hidden
                // until AddActiveID or Initialize shows it.
                gameObject.SetActive(false);
            }
        }

        void OnDestroy()
        {
            InGameEvents.Remove(this);
            LanguageManager.LanguageChanged -= OnLanguageChanged;
        }

        public void Initialize(IngameEventData data, UIIngameManager manager)
        {
            id = data.eventID;
            // OnEnable may have run, while instantiated, with the prefab's id: check again with this one.
            if (ActiveEvents.Contains(id))
            {
                gameObject.SetActive(true);
            }
            else if (isActiveAndEnabled)
            {
                // isActiveAndEnabled limits this to objects that are still shown, so an entry that
                // is already hidden is not set inactive again.
                gameObject.SetActive(false);
            }
            _manager = manager;
            _closeIngameMenuOnClick = data.closeIngameMenuOnClick;

            _textCode = data.eventName;

            if (text != null)
            {
                // _textCode is assigned straight to the label, so the text shows the string form
                // of the LanguageCode, and OnLanguageChanged writes it again.
                text.text = _textCode;
            }

            // OnDestroy removes this subscription.
            LanguageManager.LanguageChanged += OnLanguageChanged;
        }

        protected void OnLanguageChanged()
        {
            if (text != null)
            {
                text.text = _textCode;
            }
        }
    }
}
