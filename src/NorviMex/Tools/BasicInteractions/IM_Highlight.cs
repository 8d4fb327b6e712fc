/*
 * Turns a rim highlight on or off on the material of a mesh renderer. The renderer comes from the
 * inspector, then from the animator's object, then from this object. ExecuteHighlight and Stop set
 * the _Rim float and the rim keyword together and fetch the material when none is cached. Awake
 * clears the highlight unless a call has already set it, and Start turns it on when configured to.
 */
using UnityEngine;
using NorviMex.Rendering; 

namespace NorviMex.Tools.BasicInteractions 
{
    public class IM_Highlight : MonoBehaviour
    {
        [System.Obsolete]
        [Tooltip("[Obsolete] Use mesh renderer.")] 
        [SerializeField]
        protected Animator _hightlightAnimator = null;
        [SerializeField]
        protected MeshRenderer _meshRenderer = null;

        [Tooltip("Animation speed of the HightlightAnimator.")] [Range(0f, 1f)] [SerializeField] 
        protected float _highlightSpeed = 0.75f;
        [Tooltip("The animation begins at start.")] [SerializeField] 
        protected bool _mustHighlightAtStart = true;
        
        protected int _highlightBoolean = Animator.StringToHash("isHighlight");
        protected Material _material;
        /// <summary>
        /// Set by every ExecuteHighlight and Stop call, so Awake does not override a state ordered
        /// before it ran.
        /// </summary>
        protected bool _alreadyOrdered;
        
        void Awake()
        {
            RefreshMaterial();            
            if (!_alreadyOrdered) Stop();
        }

        void Start()
        {
            if (_mustHighlightAtStart) ExecuteHighlight();
        }

        [System.Obsolete]
        void OnValidate()
        {
            if (_hightlightAnimator && _meshRenderer == null)
            {
                _meshRenderer = _hightlightAnimator.GetComponent<MeshRenderer>();
            }
        }

        public void ExecuteHighlight() 
        {
            _alreadyOrdered = true;
            
            if (_material == null) RefreshMaterial();
            
            if (_material != null)
            {
                _material.SetFloat("_Rim", 1);
                _material.EnableKeyword(IFShaderKeyword.Rim_ON);
            }
        }

        public void Stop()
        {
            _alreadyOrdered = true;

            if (_material == null) RefreshMaterial();

            if (_material != null)
            {
                _material.SetFloat("_Rim", 0);
                _material.DisableKeyword(IFShaderKeyword.Rim_ON);
            }
        }

        protected void RefreshMaterial()
        {
            if (_meshRenderer == null)
            {
                if (_hightlightAnimator)
                {
                    _meshRenderer = _hightlightAnimator.GetComponent<MeshRenderer>();
                }

                if (_meshRenderer == null)
                {
                    _meshRenderer = gameObject.GetComponent<MeshRenderer>();
                }
            }

            if (_meshRenderer != null)
            {
                // Renderer.material returns an instance for this renderer, so the highlight
                // changes only this object and not the shared material.
                _material = _meshRenderer.material;
                // The inspector speed is written each time the material is fetched.
                _material.SetFloat("_RimPulseIntensity", _highlightSpeed);
            }
        }
    }
}
