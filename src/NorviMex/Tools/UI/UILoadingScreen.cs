/*
 * Listens to loading, download and warning events while enabled and shows them on its texts and
 * panels. Loading shows or hides the screen and may replace its sentence, download events write or
 * clear a progress line, and a warning keeps its callback until CloseWarning hides the panel and
 * runs it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace NorviMex.Tools.UI
{
    /// <summary>
    /// Shows what CYDATO sends while it starts: the loading screen and its sentence, the download progress, and the
    /// warnings, whose callback runs when the user closes them. Sits on a UI container, outside the loading screen.
    /// </summary>
    public class UILoadingScreen : MonoBehaviour
    {
        public GameObject loadingScreen;
        public Text loadingText;
        public Text progressText;

        public GameObject warning;
        public Text warningText;

        protected Action _warningCallback;

        private void OnEnable()
        {
            Get.Event.AddListener<OnLoading>(Loading);
            Get.Event.AddListener<OnDownloading>(Downloading);
            Get.Event.AddListener<OnDownloadStop>(DownloadStop);
            Get.Event.AddListener<OnWarning>(Warning);
        }

        private void OnDisable()
        {
            // Removal is skipped when the event system is not instanciated, so disabling does not
            // go through Get.Event then.
            if (Get.IsEventInstanciated)
            {
                Get.Event.RemoveListener<OnLoading>(Loading);
                Get.Event.RemoveListener<OnDownloading>(Downloading);
                Get.Event.RemoveListener<OnDownloadStop>(DownloadStop);
                Get.Event.RemoveListener<OnWarning>(Warning);
            }
        }

        protected void Loading(OnLoading e)
        {
            loadingScreen.SetActive(e.show);
            // A null message keeps the previous sentence, so an event can show or hide the screen
            // alone.
            if (e.message != null)
            {
                loadingText.text = e.message;
            }
        }

        protected void Downloading(OnDownloading e)
        {
            // Example: message "Assets", progress 0.456, 2048000 of 4096000 bytes gives "Assets
            // 46% (2000 / 4000 KB)"; the part in brackets is left out when totalBytes is zero or
            // less.
            progressText.text = e.message + " " + Mathf.Round(e.progress * 100f) + "%"
                + (e.totalBytes > 0 ? " (" + e.downloadedBytes / 1024 + " / " + e.totalBytes / 1024 + " KB)" : "");
        }

        protected void DownloadStop(OnDownloadStop e)
        {
            progressText.text = "";
        }

        protected void Warning(OnWarning e)
        {
            warningText.text = e.message ?? e.code;
            // Only the latest warning's callback is kept; a second warning before closing replaces
            // the first one's.
            _warningCallback = e.callback;
            warning.SetActive(true);
        }

        // The warning's button.
        public void CloseWarning()
        {
            warning.SetActive(false);
            // Runs after the panel is hidden, so a callback that raises a new warning leaves that
            // warning shown.
            _warningCallback?.Invoke();
        }
    }
}
