/*
 * Builds one category of the in-game menu. For each event in the category, it places the prefab
 * that the references choose for the event's type or custom prefab under _contentParent, and
 * applies the given font to all of the prefab's Text components. It then initializes the
 * CYDATO_InGameEvent on the prefab and keeps it. HasActiveEvents reports whether any of the kept
 * entries has an id that is active at the moment.
 */
using System.Collections.Generic;
using NorviMex.Tools.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace NorviMex.Tools.UI
{
    public class UIIngameEventsContainer : MonoBehaviour
    {
        [SerializeField]
        protected Transform _contentParent;
        protected List<CYDATO_InGameEvent> _events = new List<CYDATO_InGameEvent>();

        protected EventCategoryData _eventCategoryData;
        public EventCategoryData EventCategoryData { set { _eventCategoryData = value; } get { return _eventCategoryData; } }

        public void GenerateEvents(EventCategoryData categoryData, UIIngameManager manager, UIIngameReferences references, Font font)
        {
            _eventCategoryData = categoryData;

            foreach (var eventData in categoryData.events)
            {
                GameObject prefab = references.GetPrefabForEventType(eventData.type, eventData.customPrefab);

                if (prefab == null)
                {
                    Debug.LogError("Prefab not found for an ingame menu element, ID = " + eventData.eventID);
                    // Events without a prefab are logged and skipped, and the rest of the category
                    // is still built.
                    continue;
                }

                GameObject obj = Instantiate(prefab, _contentParent);

                // Inactive children are included, since the entry may already have hidden itself
                // in OnEnable while it was being instantiated.
                var texts = obj.GetComponentsInChildren<Text>(true);
                foreach (var text in texts)
                {
                    text.font = font;
                }

                CYDATO_InGameEvent evt = obj.GetComponent<CYDATO_InGameEvent>();

                // Objects without the component still get the font but are not kept, so they do
                // not count in HasActiveEvents.
                if (evt != null)
                {
                    evt.Initialize(eventData, manager);
                    _events.Add(evt);
                }
            }
        }

        public bool HasActiveEvents()
        {
            foreach (CYDATO_InGameEvent evt in _events)
            {
                // This checks the static active-id list rather than whether the object is active,
                // so the result holds even for entries that are hidden right now.
                if (CYDATO_InGameEvent.ActiveEvents.Contains(evt.id))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
