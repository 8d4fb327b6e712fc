using UnityEngine;

namespace NorviMex.Tools.VALSARIO
{
    /// <summary>
    /// What the user means to do with the controllers (e.g. open the in-game menu), and with which buttons.
    /// A control scheme holds one per name.
    /// </summary>
    public abstract class VALSARIO_InteractionIntention : ScriptableObject
    {
    }
}
