/*
 * Drives an error panel. Show copies an ErrorData's link, code and message into optional Text
 * fields, shows either the Quit or the Continue button, and then makes the panel visible. Continue
 * runs the callback given to SetCallback and then CustomCallback. Hide clears CustomCallback but
 * keeps the SetCallback one. Neither Continue nor Hide calls the other, so the panel stays open
 * after Continue unless a callback hides it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

namespace NorviMex.Tools.Errors
{
    public class ErrorInterface : MonoBehaviour
    {
        /// <summary>
        /// Optional: when it is set, only this object is toggled, and the component's own object
        /// stays active after Hide.
        /// </summary>
        [SerializeField]
        private GameObject root;

        [SerializeField]
        private UnityEngine.UI.Text txtTitle;
        [SerializeField]
        private UnityEngine.UI.Text txtMessage;
        [SerializeField]
        private UnityEngine.UI.Text txtLink;

        [SerializeField]
        private UnityEngine.UI.Button BtnContinue;
        [SerializeField]
        private UnityEngine.UI.Button BtnQuit;
        private Action CustomCallback;
        private Action ContinueCallback;


        /// <summary>
        /// The last ErrorData shown, kept protected for subclasses that override Show or Hide.
        /// </summary>
        protected ErrorData _currentErrorData;

        #region Behaviour
        /// <summary>
        /// Set Action to call when user click on continue.
        /// </summary>
        /// <param name="cb"></param>
        public void SetCallback(Action cb)
        {
            // Replaces any earlier callback rather than adding to it, and it survives Hide.
            this.ContinueCallback = cb;
        }

        public virtual void Show(ErrorData error)
        {
            _currentErrorData = error;

            SetLink(error.externalLink);
            // The title is the error code's string form, not a localized sentence.
            SetTitle(error.code.ToString());
            SetMessage(error.message);
            SetForceExit(error.forceExit);
            SetState(true);
        }

        private void SetState(bool value)
        {
            if (root != null)
            {
                // Showing activates this object as well as root; hiding turns off only root and
                // leaves this object active.
                if (value)
                {
                    this.gameObject.SetActive(true);
                }
                root.SetActive(value);
            }
            else
            {
                this.gameObject.SetActive(value);
            }
        }


        /// <summary>
        /// Called by Continue Button
        /// </summary>
        public void Continue()
        {
            // The SetCallback callback runs first, then CustomCallback.
            ContinueCallback?.Invoke();
            CustomCallback?.Invoke();
        }

        public virtual void Hide()
        {
            CustomCallback = null;
            SetState(false);
        }



        /// <summary>
        /// Called by Exit Button
        /// </summary>
        public void ExitApp()
        {
            // Application.Quit has no effect in the Unity Editor.
            UnityEngine.Application.Quit();
        }
        #endregion

        #region Display
        private void SetForceExit(bool force)
        {
            // When both buttons are assigned, exactly one is shown: Quit if the error forces an
            // exit, otherwise Continue.
            if (BtnQuit != null)
            {
                BtnQuit.gameObject.SetActive(force);
            }

            if (BtnContinue != null)
            {
                BtnContinue.gameObject.SetActive(!force);
            }
        }

        private void SetLink(string link)
        {
            // Each Text is optional; an unassigned one is skipped. The same applies in SetTitle
            // and SetMessage.
            if (txtLink == null)
            {
                return;
            }

            // Null, empty or whitespace-only text hides the element instead of showing it blank,
            // as in SetTitle and SetMessage.
            if (String.IsNullOrWhiteSpace(link))
            {
                // The link's parent is toggled, so the whole link row disappears, not only its
                // text.
                txtLink.transform.parent.gameObject.SetActive(false);
            }
            else
            {
                txtLink.transform.parent.gameObject.SetActive(true);
                txtLink.text = link;
            }
        }

        private void SetTitle(string title)
        {
            if (txtTitle == null)
            {
                return;
            }

            if (String.IsNullOrWhiteSpace(title))
            {
                txtTitle.gameObject.SetActive(false);
            }
            else
            {
                txtTitle.gameObject.SetActive(true);
                txtTitle.text = title;
            }
        }

        private void SetMessage(string message)
        {
            if (txtMessage == null)
            {
                return;
            }

            if (String.IsNullOrWhiteSpace(message))
            {
                txtMessage.gameObject.SetActive(false);
            }
            else
            {
                txtMessage.gameObject.SetActive(true);
                txtMessage.text = message;
            }
        }
        #endregion
    }
}
