/*
 * The DRM drives the panel through three events. SetupUI stores the parameters and shows the
 * inputs for the credential type, ShowCredentialsUI opens or closes the panel, and DisplayMessage
 * writes coloured feedback. Validate, wired to the button, hands the typed values back through the
 * parameters' onInput, so SetupUI has to run before the button is pressed.
 */
using UnityEngine;
using UnityEngine.UI;

namespace NorviMex.Sauron.RightsManagement
{
    /// <summary>
    /// Asks the credentials a DRM needs (mail and password, or pin) on its panel, and shows the DRM's messages
    /// </summary>
    public class CredentialsUI : BaseCredentialsUI
    {
        [SerializeField] private GameObject panel;
        [SerializeField] private GameObject mailAndPassword;
        [SerializeField] private InputField mail;
        [SerializeField] private InputField password;
        [SerializeField] private GameObject pinGroup;
        [SerializeField] private InputField pin;
        [SerializeField] private Button validate;
        [SerializeField] private Text message;

        /// <summary>
        /// Set by SetupUI and read by Validate for the credential type and the input callback.
        /// </summary>
        private CredentialsParameters parameters;

        protected override void Awake()
        {
            base.Awake();
            validate.onClick.AddListener(Validate);
            // The panel stays hidden until the DRM asks to show it.
            panel.SetActive(false);
        }

        protected override void SetupUI(OnSetupDRMUI e)
        {
            parameters = e.parameters;
            e.HasBeenAnswered = true;
            mailAndPassword.SetActive(parameters.type == CredentialsType.MailAndPassword);
            pinGroup.SetActive(parameters.type == CredentialsType.Pin);
            // With NoCredentials both input groups and the button are hidden, so Validate cannot
            // be triggered.
            validate.gameObject.SetActive(parameters.type != CredentialsType.NoCredentials);
            message.text = "";
        }

        protected override void ShowCredentialsUI(OnShowCredentialsUI e)
        {
            panel.SetActive(e.show);
        }

        protected override void DisplayMessage(OnDRMMessageToDisplay e)
        {
            message.text = e.message;
            message.color = e.gravity.GetColor();
        }

        private void Validate()
        {
            message.text = "";
            // The mail is trimmed but the password is kept as typed; any type other than
            // MailAndPassword sends the pin.
            if (parameters.type == CredentialsType.MailAndPassword)
                parameters.onInput?.Invoke(new MailAndPasswordCredentialsInputs(mail.text.Trim(), password.text));
            else
                parameters.onInput?.Invoke(new PinCredentialsInputs(pin.text));
        }
    }
}
