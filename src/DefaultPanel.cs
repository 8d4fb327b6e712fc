/*
 * Base for UI panels that slide to an anchor and fade a CanvasGroup in or out, each in its own
 * coroutine. Move and Fade stop any running animation of the same kind before starting the next,
 * so a move and a fade can overlap but two moves or two fades never run at once. Subclasses react
 * through OnMoveDone and OnFadeDone, and through OnVisibilityChanged, which the IsVisible setter
 * fires when a fade begins.
 */
using System.Collections;
using UnityEngine;

public class DefaultPanel : MonoBehaviour
{
    #region Public Attributes
    /// <summary>
    /// The setter calls OnVisibilityChanged on every assignment, even when the value does not
    /// change.
    /// </summary>
    public bool IsVisible { get { return _isVisible; } protected set { _isVisible = value; OnVisibilityChanged(); } }
    public bool IsMoving { get; protected set; }
    public bool IsFading { get; protected set; }
    public AnchorPanel CurrentAnchor {get; protected set; }
    protected bool _isVisible = false;
    #endregion

    #region Inspector Attributes
    [SerializeField] protected PanelIdentifier identifier;
    [SerializeField] protected CanvasGroup group;
    [SerializeField] protected GameObject container;
    #endregion

    #region Private Attributes
    private Coroutine moveCoroutine;
    private Coroutine fadeCoroutine;
    #endregion

    #region Public Methods
    public CanvasGroup GetCanvasGroup() { return this.group; }

    public void SetPanelActive(bool value)
    {
        container.SetActive(value);
    }

    public PanelIdentifier GetIdentifier() { return this.identifier; }

    public void Move(AnchorPanel anchor, float delay, float movementSpeed)
    {
        // The new movement starts from wherever the stopped one left the transform; IsMoving stays
        // true in between.
        if (moveCoroutine != null) { StopCoroutine(moveCoroutine); }
        moveCoroutine = StartCoroutine(MakeMovement(anchor, delay, movementSpeed));
    }

    public void Fade(bool visibility, float delay, float fadingSpeed)
    {
        if (fadeCoroutine != null) { StopCoroutine(fadeCoroutine); }
        fadeCoroutine = StartCoroutine(MakeFading(visibility, delay, fadingSpeed));
    }

    public void MoveInstantly(AnchorPanel anchor)
    {
        // With no delay and no speed the coroutine runs to its end inside StartCoroutine, so the
        // panel already sits at the anchor when this returns.
        Move(anchor, 0, 0);
    }

    public void FadeInstantly(bool visibility)
    {
        Fade(visibility, 0, 0);
    }
    #endregion

    #region Events

    protected virtual void OnMoveDone() { }
    protected virtual void OnFadeDone() { }
    protected virtual void OnVisibilityChanged() { }

    #endregion

    #region Process

    protected IEnumerator MakeMovement(AnchorPanel anchor, float delay, float movementSpeed)
    {
        this.IsMoving = true;
        // CurrentAnchor is updated before the delay, so it names the target while the panel is
        // still on its way.
        this.CurrentAnchor = anchor;
        Vector3 startposition = transform.position;
        Vector3 endposition = anchor.transform.position;
        Quaternion startRotation = transform.rotation;
        Quaternion endRotation = anchor.transform.rotation;

        if (delay > 0) { yield return new WaitForSeconds(delay); }

        // Speed counts full trips per second: at speed 2 the ratio grows by about twice the frame
        // time each frame, so the trip takes about half a second. A speed of zero or less skips
        // straight to the end pose.
        if (movementSpeed > 0)
        {
            float ratio = 0;
            while (ratio <= 1)
            {
                ratio += Time.deltaTime * movementSpeed;
                transform.position = Vector3.Lerp(startposition, endposition, ratio);
                transform.rotation = Quaternion.Lerp(startRotation, endRotation, ratio);
                yield return 0;
            }
        }

        // This final snap covers both the last step overshooting 1 and the no-speed case.
        transform.position = endposition;
        transform.rotation = endRotation;
        this.IsMoving = false;
        OnMoveDone();

    }

    protected IEnumerator MakeFading(bool visibility, float delay, float fadingSpeed)
    {
        this.IsFading = true;
        if (delay > 0) { yield return new WaitForSeconds(delay); }

        // Visibility and input are switched when the fade starts, after the delay, so a panel that
        // is hiding stops taking clicks at once while it is still drawn.
        IsVisible = visibility;

        this.group.interactable = visibility;
        this.group.blocksRaycasts = visibility;

        if (visibility)
        {
            SetPanelActive(true);
            if (fadingSpeed > 0)
            {
                // Fading in always starts from alpha 0, not from the current alpha, so a fade-in
                // that interrupts a fade-out makes the panel jump to transparent.
                float ratio = 0;
                while (ratio < 1)
                {
                    ratio += Time.deltaTime * fadingSpeed;
                    this.group.alpha = ratio;
                    yield return 0;
                }
            }
            this.group.alpha = 1;
        }
        else
        {
            if (fadingSpeed > 0)
            {
                float ratio = 1;
                while (ratio > 0)
                {
                    ratio -= Time.deltaTime * fadingSpeed;
                    this.group.alpha = ratio;
                    yield return 0;
                }
            }
            this.group.alpha = 0;
            // The container is activated before a fade-in and deactivated only after alpha reaches
            // 0, so the panel stays drawn throughout either fade.
            SetPanelActive(false);
        }

        this.IsFading = false;
        OnFadeDone();
    }

    #endregion
}
