/*
 * Adds nothing to BaseOverrideModifyHandOnInteraction; only its type is distinct.
 */
using UnityEngine;

namespace NorviMex.Tools.Hands.Usage
{
    public class OverrideGrabModifyHandOnInteraction : BaseOverrideModifyHandOnInteraction
    {
    }
}
