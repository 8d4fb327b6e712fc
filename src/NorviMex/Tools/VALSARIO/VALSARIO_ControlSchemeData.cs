using System.Collections.Generic;
using UnityEngine;

namespace NorviMex.Tools.VALSARIO
{
    /// <summary>
    /// The control scheme of one kind of controller: its interaction intentions, each by name.
    /// </summary>
    public class VALSARIO_ControlSchemeData : ScriptableObject
    {
        public SDK_BaseController.ControllerType controllerType;
        public List<VALSARIO_InteractionIntention> intentions = new List<VALSARIO_InteractionIntention>();

        /// <summary>The intention of that type and name; null when the scheme has none.</summary>
        public T GetIntention<T>(string intentionName) where T : VALSARIO_InteractionIntention
        {
            foreach (VALSARIO_InteractionIntention intention in intentions)
            {
                if (intention is T found && intention.name == intentionName)
                {
                    return found;
                }
            }
            return null;
        }
    }
}
