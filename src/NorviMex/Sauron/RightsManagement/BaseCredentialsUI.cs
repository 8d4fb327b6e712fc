/*
 * Abstract MonoBehaviour base for credential screens. On Awake it subscribes its three abstract
 * handlers to the setup, show and message events on the shared event hub. On OnDestroy it removes
 * them, but only when the hub reports itself instanciated.
 */
using NorviMex.Sauron.Network.Request;
using NorviMex.Tools.Core.Event;
using static NorviMex.Tools.Core.Event.Listener;
using UnityEngine;

namespace NorviMex.Sauron.RightsManagement
{
    public abstract class BaseCredentialsUI : MonoBehaviour
    {
        protected abstract void SetupUI(OnSetupDRMUI      e);
        protected abstract void ShowCredentialsUI(OnShowCredentialsUI e);
        protected abstract void DisplayMessage(OnDRMMessageToDisplay   e);

        /// <summary>
        /// Subclasses that override Awake or OnDestroy must call the base method, or the handlers
        /// are never registered or never removed.
        /// </summary>
        protected virtual void Awake()
        {
            Get.Event.AddListener(new OnSetupDRMUI     (), SetupUI);
            Get.Event.AddListener(new OnShowCredentialsUI(), ShowCredentialsUI);
            Get.Event.AddListener(new OnDRMMessageToDisplay(), DisplayMessage);
        }

        protected virtual void OnDestroy()
        {
            if (Get.IsEventInstanciated) 
            {
                Get.Event.RemoveListener(new OnSetupDRMUI     (), SetupUI);
                Get.Event.RemoveListener(new OnShowCredentialsUI(), ShowCredentialsUI);
                Get.Event.RemoveListener(new OnDRMMessageToDisplay(), DisplayMessage);
            }
        }
    }
}
