/*
 * Drives a fixed set of four UI panels (login, licence, backend, developer) by sliding them
 * between scene anchors and fading them in or out. Callers use the static entry points, which
 * forward to the single instance stored in Awake, so an instance must have awoken before any call.
 * Each state request picks a target anchor and a visibility, and ApplyPanelMovement starts only
 * the move and the fade that differ from the panel's current state. Anchors are looked up by their
 * position tag in the serialized positions array, and the first match wins.
 */
using UnityEngine;

public class InterfaceController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so if several controllers exist the last one to awake receives every static
    /// call.
    /// </summary>
    private static InterfaceController Instance;
    
    [Header("Panel References")]
    [SerializeField]
    protected LoginUI panelLogin;

    [SerializeField]
    protected LicenseManagerUI panelLicence;

    [SerializeField]
    protected BackendSwitcher panelBackend;

    [SerializeField]
    protected ImmersiveDevMode panelDeveloper;

    [Header("Anchor References")]
    [SerializeField]
    protected AnchorPanel[] positions;

    [Header("Settings")]
    [SerializeField]
    protected float movementSpeed = 1f;

    [SerializeField]
    protected float fadingSpeed = 1f;

    private void Awake()
    {
        // Hiding right after registering means every panel starts invisible and parked at the Far
        // anchor, whatever its state in the scene.
        Instance = this;

        HideAllInstantly();
    }

    [ContextMenu("Populate Panels & Anchors")]
    protected void PopulatePanelsAndAnchors()
    {
        DefaultPanel[] panels = GetComponentsInChildren<DefaultPanel>();

        foreach (DefaultPanel panel in panels)
        {
            if (panel.GetIdentifier() == PanelIdentifier.Login)
            {
                panelLogin = panel as LoginUI;
            }
            else if (panel.GetIdentifier() == PanelIdentifier.License)
            {
                panelLicence = panel as LicenseManagerUI;
            }
            else if (panel.GetIdentifier() == PanelIdentifier.Backend)
            {
                panelBackend = panel as BackendSwitcher;
            }
            else if (panel.GetIdentifier() == PanelIdentifier.DeveloperInfo)
            {
                panelDeveloper = panel as ImmersiveDevMode;
            }
        }

        // Anchor order follows the child hierarchy, which matters because TryFindPosition returns
        // the first anchor with a given position.
        positions = GetComponentsInChildren<AnchorPanel>();
    }

    private void Reset()
    {
        PopulatePanelsAndAnchors();
    }

    private void OnDestroy()
    {
        StopAllCoroutines();
    }

    /// <summary>
    /// Active panels go to their own anchor (Main here, Top for backend, Left for developer);
    /// inactive ones always return to Far.
    /// </summary>
    private void StateLogin(bool active, float delay)
    {
        ApplyPanelMovement(panelLogin, active ? PanelPosition.Main : PanelPosition.Far, active, delay);
    }

    private void StateLicence(bool active, float delay)
    {
        ApplyPanelMovement(panelLicence, active ? PanelPosition.Main : PanelPosition.Far, active, delay);
    }

    private void StateBackend(bool active, float delay)
    {
        ApplyPanelMovement(panelBackend, active ? PanelPosition.Top : PanelPosition.Far, active, delay);
    }

    private void StateDev(bool active, float delay)
    {
        ApplyPanelMovement(panelDeveloper, active ? PanelPosition.Left : PanelPosition.Far, active, delay);
    }

    /// <summary>
    /// Only toggles the login panel's waiting overlay; the panel is not moved or faded.
    /// </summary>
    private void StateWaitScreen(bool active, float delay)
    {
        panelLogin?.SetActiveWaitingScreen(active);
    }

    /// <summary>
    /// For example, (Backend, true, 0.5f) moves the backend panel to the Top anchor and fades it
    /// in, both starting after 0.5 seconds.
    /// </summary>
    public static void StaticApplyState(InterfaceStateType state, bool active, float delay = 0f)
    {
        if (Instance != null)
        {
            switch (state)
            {
                case InterfaceStateType.None:
                    Debug.Log("No States passed for InterfaceController");
                    break;

                case InterfaceStateType.Login:
                    Instance.StateLogin(active, delay);
                    break;

                case InterfaceStateType.LoginWaitScreen:
                    Instance.StateWaitScreen(active, delay);
                    break;

                case InterfaceStateType.Licences:
                    Instance.StateLicence(active, delay);
                    break;


                case InterfaceStateType.Backend:
                    Instance.StateBackend(active, delay);
                    break;

                case InterfaceStateType.Dev:
                    Instance.StateDev(active, delay);
                    break;
            }
        }
        else
        {
            Debug.LogError("Singleton for Interface Controller nullref");
        }
    }

    /// <summary>
    /// The instant variant snaps panels to Far without animation; the other animates them there
    /// using the configured speeds.
    /// </summary>
    public static void StaticHideAll(bool instantly)
    {
        if (Instance != null)
        {
            if (instantly)
            {
                Instance.HideAllInstantly();
            }
            else
            {
                Instance.HideAll();
            }
        }
        else
        {
            Debug.LogError("Singleton for Interface Controller nullref");
        }
    }

    /// <summary>
    /// Movement and fade are started independently with the same delay, so they play together. If
    /// no anchor has the requested position, the panel is not moved but its fade is still applied.
    /// </summary>
    public void ApplyPanelMovement(DefaultPanel panel, PanelPosition position, bool visibility, float startDelay = 0f)
    {
        if (TryFindPosition(position, out AnchorPanel anchor))
        {
            // Skipping the move when the panel is already at the anchor avoids restarting an
            // animation for a repeated state request.
            if (anchor != panel.CurrentAnchor)
            {
                panel.Move(anchor, startDelay, movementSpeed);
            }
        }

        if (panel.IsVisible != visibility)
        {
            panel.Fade(visibility, startDelay, fadingSpeed);
        }
    }

    public void HideAllInstantly()
    {
        panelLogin.FadeInstantly(false);
        panelLicence.FadeInstantly(false);
        panelBackend.FadeInstantly(false);
        panelDeveloper.FadeInstantly(false);

        if (TryFindPosition(PanelPosition.Far, out AnchorPanel anchor))
        {
            panelLogin.MoveInstantly(anchor);
            panelLicence.MoveInstantly(anchor);
            panelDeveloper.MoveInstantly(anchor);
            panelBackend.MoveInstantly(anchor);
        }
    }

    /// <summary>
    /// Only visible panels fade, but every panel is sent a Move to Far even when it is already
    /// there, unlike ApplyPanelMovement.
    /// </summary>
    public void HideAll(float delay = 0f)
    {
        if (panelLogin.IsVisible)
        {
            panelLogin.Fade(false, delay, fadingSpeed);
        }

        if (panelLicence.IsVisible)
        {
            panelLicence.Fade(false, delay, fadingSpeed);
        }

        if (panelBackend.IsVisible)
        {
            panelBackend.Fade(false, delay, fadingSpeed);
        }

        if (panelDeveloper.IsVisible)
        {
            panelDeveloper.Fade(false, delay, fadingSpeed);
        }

        if (TryFindPosition(PanelPosition.Far, out AnchorPanel anchor))
        {
            panelLogin.Move(anchor, delay, movementSpeed);
            panelLicence.Move(anchor, delay, movementSpeed);
            panelBackend.Move(anchor, delay, movementSpeed);
            panelDeveloper.Move(anchor, delay, movementSpeed);
        }
    }

    /// <summary>
    /// Linear search: returns true with the first anchor whose position matches, or false with a
    /// null anchor when none does.
    /// </summary>
    private bool TryFindPosition(PanelPosition pos, out AnchorPanel anchor)
    {
        anchor = null;

        foreach (AnchorPanel p in positions)
        {
            if (p.GetPosition() == pos)
            {
                anchor = p;
                return true;
            }
        }

        return false;
    }
}

public enum InterfaceStateType
{
    None,
    Login,
    Licences,
    Backend,
    Dev,
    LoginWaitScreen,
}

public enum PanelIdentifier
{
    None,
    Login,
    DeviceInfo,
    License,
    Backend,
    DeveloperInfo,
}

public enum PanelPosition
{
    None,
    Main,
    Left,
    Right,
    Top,
    Far,
    Bottom,
}
