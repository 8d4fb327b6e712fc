/*
 * Shows the app's self-update controls only when the beacon type is the main menu. Start hides
 * every control, listens for beacon type changes and waits until Sauron has initialised, plus one
 * more frame. If immersive DRM and local updates are both enabled, it shows the platform button
 * and the localized update-ready text, then asks the launcher whether a self update exists. The
 * answer shows or hides the text panel and the update button. Clicking update disables the button
 * until a failure enables it again.
 */
using NorviMex.Sauron;
using NorviMex.Sauron.Launcher;
using NorviMex.Tools.VALSARIO;
using NorviMex.Tools.Localization;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using static NorviMex.Tools.UI.CYDATOBeacon;
namespace NorviMex.Tools.UI
{
    public class SauronUpdaterUI : MonoBehaviour
    {
        [SerializeField]
        private string platformURL = "platform.example";
        
        [SerializeField]
        private Button btnPlatform;
        [SerializeField]
        private Button btnSelfUpdate;
        [SerializeField]
        private GameObject txtPanel;
        [SerializeField]
        private Text txtUpdateReady;

        /// <summary>
        /// -1 means the code has not been looked up yet; RefreshText only fetches a sentence for
        /// codes of 0 or more.
        /// </summary>
        private int _updateTextCode = -1;
        /// <summary>
        /// This is true from the start of Start until the Sauron wait ends, so OnEnable knows
        /// whether the wait was cut short.
        /// </summary>
        private bool _waitingForSauron;

        private IEnumerator Start()
        {
            _waitingForSauron = true;
            btnPlatform.gameObject.SetActive(false);
            txtPanel.SetActive(false);
            btnSelfUpdate.gameObject.SetActive(false);
            txtUpdateReady.text = "";

            Get.Event.AddListener<OnBeaconTypeChanged>(BeaconTypeChanged);
            // This call can deactivate this GameObject at once, which halts the coroutine here.
            SetupAccordingToBeaconType(CurrentBeaconType);

            _updateTextCode = LanguageManager.GetCode("ui_menu_update_rdy");
            // Wait for Sauron to be ready
            while (!Sauron.Sauron.IsInitialised)
            {
                yield return 0;
            }

            // Wait for component part to register in settings.
            yield return 0;
            _waitingForSauron = false;

            if (Sauron.Sauron.UsingImmersiveDRM && Sauron.Sauron.EnableLocalUpdate)
            {
                RefreshText();
                // The handler is registered only after the wait, so language changes rebuild the
                // text only once the update UI is in use.
                LanguageManager.LanguageChanged += RefreshText;
                btnPlatform.gameObject.SetActive(true);
                ProductLauncher.CheckSelfUpdate(OnUpdateResponse);
            }
        }

        // Hiding this object (as the beacon type asks) stops Start's wait: wait again once shown.
        private void OnEnable()
        {
            if (_waitingForSauron)
            {
                StartCoroutine(Start());
            }
        }

        void RefreshText()
        {
            if (_updateTextCode >= 0)
            {
                txtUpdateReady.text = LanguageManager.GetSentence(_updateTextCode);
            }

            // Falls back to a fixed English sentence when there is no code or the sentence comes
            // back empty.
            if (string.IsNullOrEmpty(txtUpdateReady.text))
            {
                txtUpdateReady.text = "An update is ready !";
            }
        }

        private void OnDestroy()
        {
            // The beacon listener is removed only when the event instance exists; the language
            // handler is removed in every case.
            if (Get.IsEventInstanciated)
            {
                Get.Event.RemoveListener<OnBeaconTypeChanged>(BeaconTypeChanged);
            }

            LanguageManager.LanguageChanged -= RefreshText;
        }

        void OnUpdateResponse(bool available)
            {
            txtPanel.SetActive(available);
            txtUpdateReady.gameObject.SetActive(available);
            btnSelfUpdate.gameObject.SetActive(available);
        }

        public void ClickSelfUpdate()
        {
            btnSelfUpdate.interactable = false;
            // The callback reports success; on failure the text shows the failure sentence or an
            // English fallback and the button becomes clickable again, while on success it stays
            // disabled.
            ProductLauncher.DoSelfUpdate(delegate (bool done) 
            {
                Debug.Log("App self update:" + done);
                if (!done)
                {
                    // Restore
                    txtUpdateReady.text = LanguageManager.GetSentence(LanguageManager.GetCode("ui_menu_update_failed"));
                    if (string.IsNullOrEmpty(txtUpdateReady.text))
                    {
                        txtUpdateReady.text = "Update failed";
                    }

                    btnSelfUpdate.interactable = true;
                }
            });
        }

        public void ClickPlatform()
        {
            // Does nothing when the serialized address is empty.
            if (!string.IsNullOrEmpty(platformURL))
            {
                Application.OpenURL(platformURL);
            }
        }

        protected void BeaconTypeChanged(OnBeaconTypeChanged e)
        {
            SetupAccordingToBeaconType(e.beaconType);
        }


        /// <summary>
        /// Only MainMenu shows this object; each other listed type hides it, and an unlisted value
        /// leaves it as it is.
        /// </summary>
        protected void SetupAccordingToBeaconType(BeaconType beaconType)
        {
            switch (beaconType)
            {
                case BeaconType.MainMenu:
                    gameObject.SetActive(true);
                    break;
                case BeaconType.InGameMenu:
                    gameObject.SetActive(false);
                    break;
                case BeaconType.NoUI:
                    gameObject.SetActive(false);
                    break;
                case BeaconType.NoMenu:
                    gameObject.SetActive(false);
                    break;
                case BeaconType.Launcher:
                    gameObject.SetActive(false);
                    break;
            }
        }
    }
}
