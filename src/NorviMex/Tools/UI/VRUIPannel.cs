/*
 * Drives a world-space VR panel made of four corner pieces, four edge bars, a canvas, a fill mask
 * and a background, all reached through a VRUIPannelReferences component. GetReferences records
 * the panel's laid-out positions, bar lengths and canvas size. HideImmediate collapses everything
 * to the centre, and the show and hide coroutines animate between that collapsed state and the
 * recorded layout. Resize and ResizeWithRealValues place the pieces from size and ratio presets
 * and then record the layout again, so later animations aim at it. When immobile is false the
 * panel turns each frame to face away from the headset.
 */
using NorviMex.Tools.VALSARIO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace NorviMex.Tools.UI
{
    /// <summary>
    /// Size presets: GetSizeModifier maps Small, Medium and Large to 0.2, 0.5 and 1, and Custom to
    /// customSize.
    /// </summary>
    public enum VRUISize
    {
        Small,
        Medium,
        Large,
        Custom
    }

    /// <summary>
    /// Aspect presets that GetWidthModifier and GetHeightModifier turn into width and height
    /// factors, e.g. Landscape is 1.5 by 1 and Slim is 0.8 by 0.3.
    /// </summary>
    public enum VRUIRatio
    {
        Square,
        Landscape,
        LandscapeWide,
        Slim,
        Portrait,
        Custom
    }


    public class VRUIPannel : MonoBehaviour
    {
        public VRUISize size = VRUISize.Medium;
        public VRUIRatio ratio = VRUIRatio.Square;
        /// <summary>
        /// Share of the full distance, scale or fill covered per second: at 4, each animation phase
        /// takes about 0.25 s.
        /// </summary>
        public float animationSpeed = 4;

        /// <summary>
        /// Read only when size or ratio is Custom; customRatio.x and .y scale width and height.
        /// </summary>
        public float customSize = 0.5f;
        public Vector2 customRatio = Vector2.one;

        /// <summary>
        /// When true, LookAtHead returns at once and the panel keeps its rotation.
        /// </summary>
        public bool immobile = true;
        public bool hiddenOnStart = false;
        /// <summary>
        /// Only when true does ShowCoroutine switch the bars on and animate corners and bars;
        /// otherwise only the canvas size, mask and background change.
        /// </summary>
        public bool solidBorders = false;
        public bool animateOnEnable = false;

        /// <summary>
        /// Found on first use; null means GetReferences has not run, which Start, HideImmediate and
        /// ShowCoroutine check before touching pieces.
        /// </summary>
        VRUIPannelReferences reference;


        /// <summary>
        /// Open-layout positions recorded by GetReferences; the show and hide loops move each piece
        /// from the origin toward these values and back.
        /// </summary>
        Vector3 cornerLUposition;
        Vector3 cornerLDposition;
        Vector3 cornerRUposition;
        Vector3 cornerRDposition;

        Vector3 barUposition;
        Vector3 barDposition;
        Vector3 barRposition;
        Vector3 barLposition;

        /// <summary>
        /// Recorded z scales of the bars, the axis Resize uses for bar length.
        /// </summary>
        float barUscale;
        float barDscale;
        float barRscale;
        float barLscale;

        /// <summary>
        /// Canvas rect size in the open layout, the target of the canvas grow and shrink steps.
        /// </summary>
        float canvasHeight;
        float canvasWidth;

        /// <summary>
        /// OnEnable runs before Start, so with animateOnEnable and hiddenOnStart both set,
        /// StopAllCoroutines here cancels the show OnEnable began and the panel stays collapsed.
        /// </summary>
        void Start()
        {
            if (reference == null)
                GetReferences();

            if (hiddenOnStart)
            {
                StopAllCoroutines();
                HideImmediate();
            }

        }

        public void GetReferences()
        {
            // Must run while the panel is laid out open: run after HideImmediate it would record
            // zeros and every later show would grow to nothing. HideImmediate and ShowCoroutine
            // call it only while reference is null, before they collapse anything.
            reference = reference ?? GetComponent < VRUIPannelReferences>();

            cornerLUposition = reference.cornerLU.localPosition;
            cornerLDposition = reference.cornerLD.localPosition;
            cornerRUposition = reference.cornerRU.localPosition;
            cornerRDposition = reference.cornerRD.localPosition;

            barUposition = reference.barU.localPosition;
            barDposition = reference.barD.localPosition;
            barRposition = reference.barR.localPosition;
            barLposition = reference.barL.localPosition;

            barUscale = reference.barU.localScale.z;
            barDscale = reference.barD.localScale.z;
            barRscale = reference.barR.localScale.z;
            barLscale = reference.barL.localScale.z;

            canvasHeight = reference.canvas.rect.height;
            canvasWidth = reference.canvas.rect.width;
        }

        /// <summary>
        /// Snaps to the collapsed state: corners and bars at the local origin with zero scale or
        /// length, bars inactive, canvas 0 by 0, mask unfilled, background fully transparent.
        /// Corners stay active, only scaled to zero.
        /// </summary>
        public void HideImmediate()
        {
            if (reference == null)
                GetReferences();


            reference.cornerLU.localPosition = Vector3.zero;
            reference.cornerLD.localPosition = Vector3.zero;
            reference.cornerRU.localPosition = Vector3.zero;
            reference.cornerRD.localPosition = Vector3.zero;

            reference.barU.localPosition = Vector3.zero;
            reference.barD.localPosition = Vector3.zero;
            reference.barL.localPosition = Vector3.zero;
            reference.barR.localPosition = Vector3.zero;


            reference.barU.localScale = new Vector3(reference.barU.localScale.x, reference.barU.localScale.y, 0);
            reference.barD.localScale = new Vector3(reference.barD.localScale.x, reference.barD.localScale.y, 0);
            reference.barL.localScale = new Vector3(reference.barL.localScale.x, reference.barL.localScale.y, 0);
            reference.barR.localScale = new Vector3(reference.barR.localScale.x, reference.barR.localScale.y, 0);

            reference.cornerLU.localScale = Vector3.zero;
            reference.cornerLD.localScale = Vector3.zero;
            reference.cornerRU.localScale = Vector3.zero;
            reference.cornerRD.localScale = Vector3.zero;

            reference.barU.gameObject.SetActive(false);
            reference.barD.gameObject.SetActive(false);
            reference.barL.gameObject.SetActive(false);
            reference.barR.gameObject.SetActive(false);

            reference.canvas.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 0);
            reference.canvas.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 0);

            reference.mask.fillAmount = 0;
            reference.background.color = new Color(reference.background.color.r, reference.background.color.g, reference.background.color.b, 0);
        }

        /// <summary>
        /// A null width or height falls back to the preset ratio. A given value is in canvas units:
        /// width 800 at Medium (0.5) gives widthModifier 800 × 0.001 × 0.5 = 0.4, and Resize then
        /// sets the canvas width to 1000 × 0.4 / 0.5 = 800.
        /// </summary>
        public void ResizeWithRealValues(float? width, float? height)
        {
            float sizeModifier = GetSizeModifier();
            float widthModifier = width != null ? width.Value * 0.001f * sizeModifier : GetWidthModifier();
            float heightModifier = height != null  ? height.Value * 0.001f * sizeModifier : GetHeightModifier();
            Resize(sizeModifier, widthModifier, heightModifier);
        }

        /// <summary>
        /// Needs reference set. The modifiers already include sizeModifier, so dividing it back out
        /// leaves the canvas rect set by the ratio alone: Landscape gives 1500 by 1000 at any size.
        /// At Medium the 0.001 canvas scale makes that 1.5 wide, twice the corner offset of 0.75. A
        /// sizeModifier of 0 makes these divisions non-finite.
        /// </summary>
        public void Resize(float sizeModifier, float widthModifier, float heightModifier)
        {

            reference.canvas.localScale = Vector3.one * 0.002f * sizeModifier;
            reference.canvas.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 1000 * widthModifier / sizeModifier);
            reference.canvas.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 1000 * heightModifier / sizeModifier);
            reference.cornerLU.localPosition = Vector3.left * widthModifier + Vector3.up * heightModifier;
            reference.cornerLD.localPosition = Vector3.left * widthModifier + Vector3.down * heightModifier;
            reference.cornerRU.localPosition = Vector3.right * widthModifier + Vector3.up * heightModifier;
            reference.cornerRD.localPosition = Vector3.right * widthModifier + Vector3.down * heightModifier;

            reference.barD.localPosition = Vector3.down * heightModifier;
            reference.barU.localPosition = Vector3.up * heightModifier;
            reference.barL.localPosition = Vector3.left * widthModifier;
            reference.barR.localPosition = Vector3.right * widthModifier;

            reference.barD.localEulerAngles = new Vector3(0, 90, 0);
            reference.barU.localEulerAngles = new Vector3(0, 90, 0);
            reference.barL.localEulerAngles = new Vector3(90, 0, 0);
            reference.barR.localEulerAngles = new Vector3(90, 0, 0);

            // Bar length is the corner gap LD.x − RD.x = −2 × widthModifier, e.g. −0.8 for 0.4;
            // the left and right bars likewise get −2 × heightModifier.
            reference.barD.localScale = new Vector3(0.015f, 0.015f, reference.cornerLD.localPosition.x - reference.cornerRD.localPosition.x);
            reference.barU.localScale = new Vector3(0.015f, 0.015f, reference.cornerLD.localPosition.x - reference.cornerRD.localPosition.x);
            reference.barL.localScale = new Vector3(0.015f, 0.015f, reference.cornerRD.localPosition.y - reference.cornerRU.localPosition.y);
            reference.barR.localScale = new Vector3(0.015f, 0.015f, reference.cornerRD.localPosition.y - reference.cornerRU.localPosition.y);

            // Records the new layout so Show animates to it rather than to the old one.
            GetReferences();
        }

        /// <summary>
        /// Switches corners and bars together; canvas, mask and background are left as they are.
        /// </summary>
        public void ToggleBorders(bool onOff)
        {
            reference.cornerLU.gameObject.SetActive(onOff);
            reference.cornerLD.gameObject.SetActive(onOff);
            reference.cornerRU.gameObject.SetActive(onOff);
            reference.cornerRD.gameObject.SetActive(onOff);

            reference.barU.gameObject.SetActive(onOff);
            reference.barD.gameObject.SetActive(onOff);
            reference.barR.gameObject.SetActive(onOff);
            reference.barL.gameObject.SetActive(onOff);
        }

        public void Show()
        {
            // Stopping first keeps a running show or hide from moving the same pieces at the same
            // time; the show then begins from a full collapse in either case.
            StopAllCoroutines();
            StartCoroutine(ShowCoroutine());
        }

        IEnumerator ShowCoroutine()
        {
            if (reference == null)
                GetReferences();

            HideImmediate();
            yield return new WaitForEndOfFrame();

            if (solidBorders)
            {
                reference.barU.gameObject.SetActive(true);
                reference.barD.gameObject.SetActive(true);
                reference.barL.gameObject.SetActive(true);
                reference.barR.gameObject.SetActive(true);

                // Corners grow by animationSpeed per second; at 4 and 60 fps each frame adds about
                // 0.067, so the scale passes 1 after about 15 frames and is then set to exactly 1.
                while (reference.cornerLU.localScale.x < 1)
                {
                    reference.cornerLU.localScale += Vector3.one * Time.deltaTime * animationSpeed;
                    reference.cornerLD.localScale += Vector3.one * Time.deltaTime * animationSpeed;
                    reference.cornerRU.localScale += Vector3.one * Time.deltaTime * animationSpeed;
                    reference.cornerRD.localScale += Vector3.one * Time.deltaTime * animationSpeed;
                    yield return new WaitForEndOfFrame();
                }

                reference.cornerLU.localScale = Vector3.one;
                reference.cornerLD.localScale = Vector3.one;
                reference.cornerRU.localScale = Vector3.one;
                reference.cornerRD.localScale = Vector3.one;

                yield return new WaitForSeconds(0.2f);

                float canvasW = 0;
                float canvasH = 0;

                // Every piece moves by the same share of its target each frame, so checking only
                // cornerLU keeps them in step; the loop does not run when cornerLUposition.x is 0.
                // The assignments below correct any overshoot on the last frame.
                while (Mathf.Abs(reference.cornerLU.localPosition.x) < Mathf.Abs(cornerLUposition.x))
                {
                    reference.cornerLU.localPosition += cornerLUposition * Time.deltaTime * animationSpeed;
                    reference.cornerLD.localPosition += cornerLDposition * Time.deltaTime * animationSpeed;
                    reference.cornerRU.localPosition += cornerRUposition * Time.deltaTime * animationSpeed;
                    reference.cornerRD.localPosition += cornerRDposition * Time.deltaTime * animationSpeed;

                    reference.barU.localPosition += barUposition * Time.deltaTime * animationSpeed;
                    reference.barD.localPosition += barDposition * Time.deltaTime * animationSpeed;
                    reference.barL.localPosition += barLposition * Time.deltaTime * animationSpeed;
                    reference.barR.localPosition += barRposition * Time.deltaTime * animationSpeed;

                    reference.barU.localScale += Vector3.forward * barUscale * Time.deltaTime * animationSpeed;
                    reference.barD.localScale += Vector3.forward * barDscale * Time.deltaTime * animationSpeed;
                    reference.barL.localScale += Vector3.forward * barLscale * Time.deltaTime * animationSpeed;
                    reference.barR.localScale += Vector3.forward * barRscale * Time.deltaTime * animationSpeed;

                    canvasW += canvasWidth * Time.deltaTime * animationSpeed;
                    canvasH += canvasHeight * Time.deltaTime * animationSpeed;

                    reference.canvas.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, canvasW);
                    reference.canvas.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, canvasH);

                    yield return new WaitForEndOfFrame();
                }

                reference.cornerLD.localPosition = cornerLDposition;
                reference.cornerLU.localPosition = cornerLUposition;
                reference.cornerRU.localPosition = cornerRUposition;
                reference.cornerRD.localPosition = cornerRDposition;

                reference.barU.localPosition = barUposition;
                reference.barD.localPosition = barDposition;
                reference.barL.localPosition = barLposition;
                reference.barR.localPosition = barRposition;

                reference.barU.localScale = new Vector3(reference.barU.localScale.x, reference.barU.localScale.y, barUscale);
                reference.barD.localScale = new Vector3(reference.barD.localScale.x, reference.barD.localScale.y, barDscale);
                reference.barL.localScale = new Vector3(reference.barL.localScale.x, reference.barL.localScale.y, barLscale);
                reference.barR.localScale = new Vector3(reference.barR.localScale.x, reference.barR.localScale.y, barRscale);
            }

            // Outside the solidBorders branch, so a panel without borders jumps straight to full
            // canvas size.
            reference.canvas.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, canvasWidth);
            reference.canvas.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, canvasHeight);

            yield return new WaitForSeconds(0.2f);

            while (reference.mask.fillAmount < 1)
            {
                // Alpha is taken from the fill before it advances, so it trails by one step and
                // reaches 0.78 only through the assignment after the loop.
                reference.background.color = new Color(reference.background.color.r, reference.background.color.g, reference.background.color.b, Mathf.Lerp(0, 0.78f, reference.mask.fillAmount));
                reference.mask.fillAmount += Time.deltaTime * animationSpeed;
                yield return new WaitForEndOfFrame();
            }

            reference.mask.fillAmount = 1;
            reference.background.color = new Color(reference.background.color.r, reference.background.color.g, reference.background.color.b, 0.78f);
        }

        public void Hide()
        {
            StopAllCoroutines();
            StartCoroutine(HideCoroutine());
        }

        /// <summary>
        /// Runs the show in reverse: mask and background fade out, pieces move back to the origin,
        /// corners shrink, and HideImmediate then sets the collapsed state exactly, absorbing
        /// overshoot. It uses reference with no null check, so GetReferences must have run.
        /// </summary>
        IEnumerator HideCoroutine()
        {
            while (reference.mask.fillAmount > 0)
            {
                reference.background.color = new Color(reference.background.color.r, reference.background.color.g, reference.background.color.b, Mathf.Lerp(0, 0.78f, reference.mask.fillAmount));
                reference.mask.fillAmount -= Time.deltaTime * animationSpeed;
                yield return new WaitForEndOfFrame();
            }

            yield return new WaitForSeconds(0.1f);

            float canvasW = canvasWidth;
            float canvasH = canvasHeight;

            // Relies on cornerLU lying left of centre, as Resize places it; when pieces are
            // already at the origin, as after a show without solid borders, this loop and the
            // corner shrink are skipped.
            while (reference.cornerLU.localPosition.x < 0)
            {
                reference.cornerLU.localPosition -= cornerLUposition * Time.deltaTime * animationSpeed;
                reference.cornerLD.localPosition -= cornerLDposition * Time.deltaTime * animationSpeed;
                reference.cornerRU.localPosition -= cornerRUposition * Time.deltaTime * animationSpeed;
                reference.cornerRD.localPosition -= cornerRDposition * Time.deltaTime * animationSpeed;

                reference.barU.localPosition -= barUposition * Time.deltaTime * animationSpeed;
                reference.barD.localPosition -= barDposition * Time.deltaTime * animationSpeed;
                reference.barL.localPosition -= barLposition * Time.deltaTime * animationSpeed;
                reference.barR.localPosition -= barRposition * Time.deltaTime * animationSpeed;

                reference.barU.localScale -= Vector3.forward * barUscale * Time.deltaTime * animationSpeed;
                reference.barD.localScale -= Vector3.forward * barDscale * Time.deltaTime * animationSpeed;
                reference.barL.localScale -= Vector3.forward * barLscale * Time.deltaTime * animationSpeed;
                reference.barR.localScale -= Vector3.forward * barRscale * Time.deltaTime * animationSpeed;

                canvasW -= canvasWidth * Time.deltaTime * animationSpeed;
                canvasH -= canvasHeight * Time.deltaTime * animationSpeed;

                reference.canvas.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, canvasW);
                reference.canvas.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, canvasH);

                yield return new WaitForEndOfFrame();
            }

            yield return new WaitForSeconds(0.1f);

            while (reference.cornerLU.localScale.x > 0)
            {
                reference.cornerLU.localScale -= Vector3.one * Time.deltaTime * animationSpeed;
                reference.cornerLD.localScale -= Vector3.one * Time.deltaTime * animationSpeed;
                reference.cornerRU.localScale -= Vector3.one * Time.deltaTime * animationSpeed;
                reference.cornerRD.localScale -= Vector3.one * Time.deltaTime * animationSpeed;
                yield return new WaitForEndOfFrame();
            }

            HideImmediate();
        }

        private void OnEnable()
        {
            // Lerp with t = 1 returns the target, so the panel faces the right way at once when
            // enabled; Update then eases toward it.
            LookAtHead(1);

            if (animateOnEnable)
                Show();
        }

        private void Update()
        {
            // Each frame closes 3 × deltaTime of the remaining turn, e.g. 0.05 at 60 fps.
            LookAtHead(3 * Time.deltaTime);
        }

        void LookAtHead(float speed)
        {
            if (immobile)
                return;

            if (VALSARIO_SDK_Bridge.GetHeadset() == null)
                return;

            // The forward axis points from the headset to the panel, that is away from the viewer.
            Quaternion targetRotation = Quaternion.LookRotation(-(VALSARIO_SDK_Bridge.GetHeadset().position - transform.position));
            transform.rotation = Quaternion.Lerp(transform.rotation, targetRotation, speed);
        }

        public float GetSizeModifier()
        {
            switch (size)
            {
                case VRUISize.Small:
                    return 0.2f;
                case VRUISize.Medium:
                    return 0.5f;
                case VRUISize.Large:
                    return 1;
                case VRUISize.Custom:
                    return customSize;
                // Values outside the named members fall back to 1.
                default:
                    return 1;
            }
        }

        /// <summary>
        /// The result includes the size factor and is the corners' x offset from the centre:
        /// Landscape at Medium gives 1.5 × 0.5 = 0.75.
        /// </summary>
        public float GetWidthModifier()
        {
            float sizeModifier = GetSizeModifier();

            switch (ratio)
            {
                case VRUIRatio.Square:
                    return 1 * sizeModifier;
                case VRUIRatio.Landscape:
                    return 1.5f * sizeModifier;
                case VRUIRatio.LandscapeWide:
                    return 2 * sizeModifier;
                case VRUIRatio.Slim:
                    return 0.8f * sizeModifier;
                case VRUIRatio.Portrait:
                    return 1 * sizeModifier;
                case VRUIRatio.Custom:
                    return customRatio.x * sizeModifier;
                default:
                    return 1 * sizeModifier;
            }
        }

        /// <summary>
        /// Slim at Small gives 0.3 × 0.2 = 0.06 as the vertical corner offset; Portrait is the only
        /// preset taller than it is wide.
        /// </summary>
        public float GetHeightModifier()
        {
            float sizeModifier = GetSizeModifier();
            switch (ratio)
            {
                case VRUIRatio.Square:
                    return 1 * sizeModifier;
                case VRUIRatio.Landscape:
                    return 1 * sizeModifier;
                case VRUIRatio.LandscapeWide:
                    return 1 * sizeModifier;
                case VRUIRatio.Slim:
                    return 0.3f * sizeModifier;
                case VRUIRatio.Portrait:
                    return 1.5f * sizeModifier;
                case VRUIRatio.Custom:
                    return customRatio.y * sizeModifier;
                default:
                    return 1 * sizeModifier;
            }
        }
    }
}
