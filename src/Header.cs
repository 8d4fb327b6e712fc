/*
 * Sets a header's version label from the application version and keeps its quit label localized,
 * refreshing on each LanguageManager.LanguageChanged event from Start until OnDestroy
 * unsubscribes. QuitApp quits through AppRequest, and OnClickDevMode toggles dev mode only for a
 * mail address ending in one fixed domain suffix.
 */
using NorviMex.Sauron;
using NorviMex.Tools.Localization;
using UnityEngine;
using UnityEngine.UI;

public class Header : MonoBehaviour
{
    [SerializeField]
    protected Text _versionText;

    [SerializeField]
    protected Text _quitAppText;
    
    [SerializeField]
    protected LanguageCode _quitAppCode;

    [SerializeField]
    protected InputField _mailInputField;

    private void Start()
    {
        if (_versionText != null)
            _versionText.text = Application.version;

        LanguageManager.LanguageChanged += RefreshLoca;
        RefreshLoca();
    }

    private void OnDestroy()
    {
        LanguageManager.LanguageChanged -= RefreshLoca;
    }

    protected void RefreshLoca()
    {
        if (_quitAppText != null)
        {
            _quitAppText.text = _quitAppCode;
        }
    }

    public void QuitApp()
    {
        AppRequest.Quit(0f);
    }

    public void OnClickDevMode()
    {
        // The typed mail takes precedence over the licensed account's mail, and the suffix match
        // ignores case.
        string mail = "";
        if(_mailInputField!=null)
            mail = _mailInputField.text;
        else
        {
            mail = AppLicense.Instance.account.mail;
        }
        if (mail.ToLower().EndsWith("@norvimex.com"))
        {
            AppLicense.StaticSwitchDevMode();
        }
    }
}
