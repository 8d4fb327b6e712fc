/*
 * On Awake, when _apply is ticked, gives every Graphic under this object its own copy of its
 * rendering material. Each copy has unity_GUIZTestMode set to _comparison, which is Always by
 * default.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

namespace NorviMex.Tools.UI
{
    public class DrawGUIOnTop : MonoBehaviour
    {
        [SerializeField]
        protected CompareFunction _comparison = CompareFunction.Always;
        [SerializeField]
        protected bool _apply;

        protected void Awake()
        {
            if (_apply)
            {
                // Cleared before the loop runs.
                _apply = false;
                Graphic[] graphics = GetComponentsInChildren<Graphic>();
                foreach (Graphic graphic in graphics)
                {
                    // A new material per graphic, so whatever material the graphic rendered with
                    // before is not modified.
                    Material mat = new Material(graphic.materialForRendering);
                    mat.SetInt("unity_GUIZTestMode", (int)_comparison);
                    graphic.material = mat;
                }
            }

        }
    }
}
