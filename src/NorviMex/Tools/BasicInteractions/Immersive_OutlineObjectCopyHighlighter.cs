/*
 * Prepares the outline highlighter to work on a cloned object. When no stencil outline is set, it
 * loads the Immersive_OutlineBasic material from Resources and instantiates a copy of it. It then
 * applies the options and resets.
 */
using UnityEngine;
using NorviMex.Tools.VALSARIO.Highlighters;
using System.Collections.Generic;

namespace NorviMex.Tools.BasicInteractions
{
    public class Immersive_OutlineObjectCopyHighlighter : VALSARIO_OutlineObjectCopyHighlighter
    {
        public override void Initialise(Color? color = null, GameObject objectToAffect = null, Dictionary<string, object> options = null)
        {
            usesClonedObject = true;
            if (stencilOutline == null)
            {
                stencilOutline = Instantiate((Material)Resources.Load("Immersive_OutlineBasic"));
            }
            SetOptions(options);
            ResetHighlighter();
        }
    }
}
