/*
 * Panel with two buttons that choose between the production and dev backends, keeping the choice
 * in the shared isDevBackend property and in NetworkData. While the stored flag is being read both
 * buttons are disabled; afterwards only the button for the other backend is enabled. Choosing a
 * new backend first disconnects the current session. The static Initialise applies the stored flag
 * at start-up without needing the panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using NorviMex.Sauron.Database;
using NorviMex.Sauron.Network;

public class BackendSwitcher : DefaultPanel
{

    #region Public Variables

    public Button btnProd, btnDev;

    #endregion

    /// <summary>
    /// Null until the stored flag has been read or a button has been pressed; SetBackendMode treats
    /// null as different from either choice.
    /// </summary>
    private bool? isDevBackend = null;

    // Start is called before the first frame update
    void Start()
    {
        btnProd.interactable = false;
        btnDev.interactable = false;

        btnProd.onClick.AddListener(() => { SetBackendMode(false); });
        btnDev.onClick.AddListener(() => { SetBackendMode(true); });
    }

    #region Display Events

    protected override void OnVisibilityChanged()
    {
        base.OnVisibilityChanged();

        if (IsVisible)
        {
            btnProd.interactable = false;
            btnDev.interactable = false;

            // The flag is read again each time the panel is shown, so a change made elsewhere is
            // reflected.
            SharedData.GetPropertyBool("isDevBackend", BackendReturnCallback);
        }
    }

    #endregion

    private void BackendReturnCallback(bool isDevBack)
    {
        Debug.Log("db Backend : " + isDevBack);
        NetworkData.LocalData.Backend = isDevBack ? BackendType.Dev : BackendType.Prod;
        isDevBackend = isDevBack;
        RefreshUI();
    }

    #region Events

    public void SetBackendMode(bool isDevBack)
    {
        if (isDevBackend.HasValue && isDevBackend == isDevBack) { return; }

        Debug.Log("Click Backend : " + isDevBack);

        // Any connected session is dropped before the backend changes, so no token stays in use
        // across the switch.
        AppLicense.StaticDisconnect();
        isDevBackend = isDevBack;
        SetBackendModeInDB(isDevBackend.Value);

        NetworkData.LocalData.Backend = isDevBackend.Value ? BackendType.Dev : BackendType.Prod;
        SetBackendModeInDB(isDevBackend.Value);
        RefreshUI();
    }

    public static void Initialise (bool isDev)
    {
        NetworkData.LocalData.Backend = isDev ? BackendType.Prod : BackendType.Dev;
        SetBackendModeInDB(isDev);

        NetworkData.LocalData.Backend = isDev ? BackendType.Dev : BackendType.Prod;
        SetBackendModeInDB(isDev);
    }

    private static void SetBackendModeInDB(bool isDev)
    {
        SharedData.SetPropertyBool("isDevBackend", isDev);
    }

    #endregion

    private void RefreshUI()
    {
        // The button for the current backend is disabled: with the dev flag false, Prod is
        // disabled and Dev is enabled, and null counts as false.
        btnProd.interactable = isDevBackend.GetValueOrDefault();
        btnDev.interactable = !isDevBackend.GetValueOrDefault();
    }
}
