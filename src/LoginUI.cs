/*
 * Login panel: sends the entered mail and password as a login command, shows a blocking waiting
 * overlay while it runs, and hands the returned token and account to AppLicense on success. It
 * also offers a password-reset request, a link to account registration and a localized device ID
 * label. The panel starts with the waiting overlay shown, so it stays non-interactive until
 * something turns the overlay off. When it becomes visible in developer mode, it asks
 * InterfaceController to show the backend panel, and it hides that panel again when disabled.
 */
using System.Collections;
using NorviMex.Sauron.Network.Command;
using NorviMex.Sauron.RightsManagement;
using NorviMex.Tools.Localization;
using NorviMex.Tools.UI;
using UnityEngine;
using UnityEngine.UI;

public class LoginUI : DefaultPanel
{
    public const string ACCOUNT_REGISTER_URL = "https://norvimex.example/register";
    
    public Text outputMessage;
    /// <summary>
    /// Colour read in Start, used to undo the red or green that ForgotPassword may leave on the
    /// message.
    /// </summary>
    protected Color _outputMessageColor;
    public InputField inputMail;
    public InputField inputPassword;
    
    [SerializeField]
    protected Text _deviceIDText;

    [SerializeField]
    protected LanguageCode _deviceIDLabelCode;

    [SerializeField]
    protected GameObject _waitingScreen;

    [SerializeField]
    protected Image _waitingImage;
    protected Coroutine _waitingImageCoroutine;

    private void Start()
    {
        outputMessage.text = "";
        _outputMessageColor = outputMessage.color;
        inputPassword.text = "";

        // The overlay is on from the start; StaticApplyState with LoginWaitScreen set to false is
        // the shown way to turn it off.
        SetActiveWaitingScreen(true);

        LanguageManager.LanguageChanged += RefreshLoca;
        AppLicense.OnDeviceIDChanged += RefreshLoca;

        RefreshLoca();
    }

    /// <summary>
    /// Subscribed to both language and device-ID changes, so the label stays current after either
    /// one.
    /// </summary>
    protected void RefreshLoca()
    {
        if (_deviceIDText != null)
        {
            _deviceIDText.text = _deviceIDLabelCode + " " + AppLicense.DEVICE_ID;
        }
    }

    /// <summary>
    /// While the overlay is shown, the inherited group's interactable flag is cleared so the inputs
    /// cannot be used. The coroutine handle guards against starting a second spinner or stopping
    /// one that is not running. When no overlay object is assigned, nothing happens, including the
    /// interactable change.
    /// </summary>
    public void SetActiveWaitingScreen(bool active)
    {
        if (_waitingScreen != null)
        {
            _waitingScreen.SetActive(active);
            group.interactable = !active;

            if (active && _waitingImageCoroutine == null)
            {
                _waitingImageCoroutine = StartCoroutine(WaitingImageCoroutine());
            }
            else if (!active && _waitingImageCoroutine != null)
            {
                StopCoroutine(_waitingImageCoroutine);
                _waitingImageCoroutine = null;
            }
        }
    }
    
    [SerializeField]
    private float _waitingFillingSpeed = 1f;
    
    /// <summary>
    /// Same fill-and-unfill loop as the licence entry's loading indicator, applied here to the
    /// overlay image.
    /// </summary>
    protected IEnumerator WaitingImageCoroutine()
    {
        _waitingImage.type = Image.Type.Filled;
        _waitingImage.fillAmount = 0f;
        _waitingImage.fillMethod = Image.FillMethod.Radial360;
        _waitingImage.fillOrigin = (int) Image.Origin360.Top;

        while (true)
        {
            _waitingImage.fillClockwise = true;
            while (_waitingImage.fillAmount < 1f)
            {
                _waitingImage.fillAmount += Time.deltaTime * _waitingFillingSpeed;
                yield return null;
            }
            _waitingImage.fillClockwise = false;
            
            while (_waitingImage.fillAmount > 0f)
            {
                _waitingImage.fillAmount -= Time.deltaTime * _waitingFillingSpeed;
                yield return null;
            }
        }
    }

    protected override void OnVisibilityChanged()
    {
        base.OnVisibilityChanged();

        if (IsVisible)
        {
            // Pre-fills the mail field with the stored user mail, if any, each time the panel
            // appears.
            if (!string.IsNullOrWhiteSpace(AppLicense.USER_MAIL))
            {
                inputMail.text = AppLicense.USER_MAIL;
            }
            
            if (AppLicense.IS_DEVELOPER_MODE)
            {
                InterfaceController.StaticApplyState(InterfaceStateType.Backend, true);
            }
        }
    }

    private void OnDisable()
    {
        if (AppLicense.IS_DEVELOPER_MODE)
        {
            InterfaceController.StaticApplyState(InterfaceStateType.Backend, false, 0f);
        }
    }

    private void OnDestroy()
    {
        LanguageManager.LanguageChanged -= RefreshLoca;
        AppLicense.OnDeviceIDChanged -= RefreshLoca;
    }

    public void OnClickLogin()
    {
        outputMessage.text = "";
        outputMessage.color = _outputMessageColor;

        string mail = inputMail.text.Trim();
        // The trimmed mail is written back without raising change events, so the field shows
        // exactly what is sent.
        inputMail.SetTextWithoutNotify(mail);
        
        POST_DRM_Login cmd = new POST_DRM_Login(new LoginInput()
        {
            mail = mail,
            password = inputPassword.text,
        });

        SetActiveWaitingScreen(true);
        // The callback always clears the overlay first, on error as well as on success.
        cmd.Send(() =>
        {
            SetActiveWaitingScreen(false);

            if (cmd.HasError)
            {
                outputMessage.text = cmd.RequestErrorData.Message;
            }
            else
            {
                Debug.Log("Token received");
                // On success the session is handed to AppLicense along with the account; this
                // panel does not close itself here.
                AppLicense.StaticLogin(cmd.outputData.token, cmd.outputData.account);
            }
        });
    }

    public void OpenCreateAccountWebPage()
    {
        AppRequest.OpenUrl(ACCOUNT_REGISTER_URL);
    }

    /// <summary>
    /// Uses the mail field's current trimmed text and shows no waiting overlay. The result is shown
    /// in the message field, in red on failure and green on success.
    /// </summary>
    public void ForgotPassword()
    {
        POST_ForgotPassword cmd = new POST_ForgotPassword(new POST_ForgotPassword.Input()
        {
            mail = inputMail.text.Trim(),
        });

        cmd.Send(() =>
        {
            if (cmd.HasError)
            {
                Debug.LogError("POST command for forgotten password failed");
                outputMessage.text = cmd.RequestErrorData.Message;
                outputMessage.color = Color.red;
            }
            else
            {
                Debug.Log("POST command for forgotten password succeded");
                outputMessage.text = "Mail has been sent !";
                outputMessage.color = Color.green;
            }
        });
    }
}
