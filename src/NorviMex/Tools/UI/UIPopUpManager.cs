/*
 * Listens for OnNewPopup events on Get.Event while enabled. Each event instantiates the popup
 * prefab under popupParent and initialises it. It also clones the popup into a quick-look area,
 * where the copy stays for three seconds. At most three quick-look copies are kept, and the oldest
 * is removed first. PopUpShow switches between the full popup list and the quick-look area.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using NorviMex.Tools.Core;
using NorviMex.Tools.Core.Event;
using System;

namespace NorviMex.Tools.UI
{
    public class UIPopUpManager : MonoBehaviour
    {
        public GameObject popupPrefab;

        public Transform popupParent;

        public Transform quickLookPopupParent;

        public List<GameObject> quickLookPopups;

        private void OnEnable()
        {
            Get.Event.AddListener<OnNewPopup>(new OnNewPopup(), CreateNewPopup);
        }

        private void OnDisable()
        {
            // Removal is skipped when Get.IsEventInstanciated is false, so Get.Event is read only
            // while that flag is set.
            if (Get.IsEventInstanciated)
            {
                Get.Event.RemoveListener<OnNewPopup>(new OnNewPopup(), CreateNewPopup);
            }
        }

        private void CreateNewPopup(OnNewPopup popupInfos)
        {
            GameObject newPopUp = Instantiate(popupPrefab, popupParent);
            newPopUp.GetComponent<PopUpReferences>().Initialize(popupInfos);
            StartCoroutine(QuickLookPopUp(newPopUp));
        }

        IEnumerator QuickLookPopUp(GameObject popup)
        {
            // Clones the popup that was just initialised, so the copy carries the same text,
            // sprite and colour.
            var newQuickLookPopup = Instantiate(popup, quickLookPopupParent);

            quickLookPopups.Add(newQuickLookPopup);

            // A fourth copy evicts the oldest. For example, with A, B and C shown, adding D
            // destroys A.
            if (quickLookPopups.Count > 3)
            {
                GameObject firstPopUp = quickLookPopups[0];
                quickLookPopups.RemoveAt(0);
                Destroy(firstPopUp);
            }

            yield return new WaitForSeconds(3f);

            // Skipped if this copy was already evicted as the oldest, so it is not destroyed
            // twice.
            if (quickLookPopups.Contains(newQuickLookPopup))
            {
                quickLookPopups.Remove(newQuickLookPopup);
                Destroy(newQuickLookPopup);
            }
        }

        public void PopUpShow(bool onOff)
        {
            popupParent.gameObject.SetActive(onOff);
            // Exactly one of the two parents ends up active: the quick-look area shows only while
            // the full list is hidden.
            quickLookPopupParent.gameObject.SetActive(onOff != true);
        }
    }

    [System.Serializable]
    public class OnNewPopup : CoreEvent
    {
        /// <summary>
        /// Every OnNewPopup shares this key, which GetKey returns.
        /// </summary>
        private static string key = "OnNewPopup";

        public string message;
        public int code;
        public PopupType type;

        /// <summary>
        /// Leaves code at 0. PopUpReferences lets a non-empty message replace the localized text.
        /// </summary>
        public OnNewPopup(string msg, PopupType tp) : base()
        {
            message = msg;
            type = tp;
        }

        /// <summary>
        /// Leaves message null, so PopUpReferences shows the localized sentence for the code.
        /// </summary>
        public OnNewPopup(int _code, PopupType tp) : base()
        {
            code = _code;
            type = tp;
        }

        /// <summary>
        /// The parameterless form is what this manager passes when adding and removing its
        /// listener.
        /// </summary>
        public OnNewPopup() { }

        public override string GetKey()
        {
            return key;
        }
    }
}
