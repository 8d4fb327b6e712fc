/*
 * Shows a VR keyboard for whichever input field raises the static OnKeyboardShow event, and writes
 * the typed text back on Submit. Show stores the field in selectedInputField, turns on the canvas
 * and container, hands the field to the keyboard and locks the field two frames later. Hide turns
 * all of it off and unlocks that field 0.1 s later.
 */
using NorviMex.Tools.VALSARIO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace NorviMex.Tools.UI.Keyboard
{
    public class IFKeyboardHandler : MonoBehaviour
    {
        public GameObject container;
        public UI_Keyboard keyboard;
        public VALSARIO_UICanvas _VALSARIOCanvas;


        InputField selectedInputField;


        void Start()
        {
            Hide();
            InputFieldVREventHandler.OnKeyboardShow += new InputFieldVREventHandler.LoginCanvasEventHandler(Show);
        }


        private void OnDestroy()
        {
            // Removal matches delegates by target and method, so this new delegate removes the one
            // added in Start.
            InputFieldVREventHandler.OnKeyboardShow -= new InputFieldVREventHandler.LoginCanvasEventHandler(Show);
        }


        void Show(object source, InputFieldVREventHandler.LoginEventArgs e)
        {
            // A field still locked from an earlier Show is unlocked before it is replaced.
            if (selectedInputField != null)
                selectedInputField.interactable = true;

            selectedInputField = e.SelectedInputField;


            _VALSARIOCanvas.enabled = true;
            container.SetActive(true);
            keyboard.Setup(selectedInputField);

            StartCoroutine(WaitToBlockInputField());
        }


        public void Hide()
        {
            if (EventSystem.current != null)
                EventSystem.current.SetSelectedGameObject(null);

            container.SetActive(false);
            _VALSARIOCanvas.enabled = false;

            StartCoroutine(WaitToReopenKeyboard());
        }


        public void Submit()
        {
            selectedInputField.text = keyboard.GetText();
            Hide();
        }


        IEnumerator WaitToReopenKeyboard()
        {
            InputField hiddenInputField = selectedInputField;
            yield return new WaitForSeconds(0.1f);

            // Unlock only if no other field was shown during the 0.1 s wait; after a switch, the
            // new field stays locked for its keyboard.
            if (selectedInputField != null && selectedInputField == hiddenInputField)
            {
                selectedInputField.interactable = true;
                selectedInputField = null;
            }
        }


        IEnumerator WaitToBlockInputField()
        {
            // Text captured before the two frames is put back without firing change events, so
            // edits the field takes in those frames are dropped.
            string selectedInputFieldText = selectedInputField.text;

            yield return null;
            yield return null;

            selectedInputField.SetTextWithoutNotify(selectedInputFieldText);

            selectedInputField.interactable = false;

        }
    }
}
