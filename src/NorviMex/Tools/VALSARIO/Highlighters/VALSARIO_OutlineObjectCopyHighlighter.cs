using System.Collections.Generic;
using UnityEngine;

namespace NorviMex.Tools.VALSARIO.Highlighters
{
    /// <summary>
    /// Outlines an object with a copy of it drawn in the stencil outline material. Initialise makes the material and
    /// the copy, a child of the object, hidden until the object is highlighted.
    /// </summary>
    public class VALSARIO_OutlineObjectCopyHighlighter : MonoBehaviour
    {
        private const string ThicknessProperty = "_Thickness";

        [Tooltip("The thickness of the outline.")]
        public float thickness = 1f;

        // The outline is drawn by a copy of the object (built by ResetHighlighter).
        protected bool usesClonedObject;
        protected Material stencilOutline;
        protected GameObject objectToAffect;
        protected GameObject highlightModel;

        /// <summary>
        /// Prepares the outline of the object (this one when none is given). The options may hold the "thickness".
        /// </summary>
        public virtual void Initialise(Color? color = null, GameObject objectToAffect = null, Dictionary<string, object> options = null)
        {
            this.objectToAffect = objectToAffect;
            usesClonedObject = true;
            if (stencilOutline == null)
            {
                stencilOutline = new Material(Shader.Find("VALSARIO/OutlineBasic"));
            }
            SetOptions(options);
            ResetHighlighter();
        }

        /// <summary>Builds the outline copy afresh.</summary>
        public virtual void ResetHighlighter()
        {
            if (highlightModel != null)
            {
                Destroy(highlightModel);
            }
            if (!usesClonedObject)
            {
                return;
            }
            GameObject affected = objectToAffect != null ? objectToAffect : gameObject;
            highlightModel = new GameObject("[Outline]" + affected.name);
            highlightModel.transform.SetParent(affected.transform, false);
            stencilOutline.SetFloat(ThicknessProperty, thickness);
            // The copy draws the object's mesh: its mesh filter's, else its skinned mesh's.
            MeshFilter affectedFilter = affected.GetComponent<MeshFilter>();
            SkinnedMeshRenderer affectedSkin = affected.GetComponent<SkinnedMeshRenderer>();
            highlightModel.AddComponent<MeshFilter>().sharedMesh = affectedFilter != null ? affectedFilter.sharedMesh : (affectedSkin != null ? affectedSkin.sharedMesh : null);
            highlightModel.AddComponent<MeshRenderer>().sharedMaterial = stencilOutline;
            highlightModel.SetActive(false);
        }

        protected virtual void SetOptions(Dictionary<string, object> options = null)
        {
            if (options != null && options.TryGetValue("thickness", out object value) && value is float newThickness)
            {
                thickness = newThickness;
            }
        }
    }
}
