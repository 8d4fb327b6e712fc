using UnityEngine;

namespace NorviMex.Tools.Hands.Usage
{
    public class OverrideGrabModifyHandOnInteraction : BaseOverrideModifyHandOnInteraction
    {
    }

    public class OverrideUseModifyHandOnInteraction : BaseOverrideModifyHandOnInteraction
    {
    }

    public class OverrideGrabAndUseModifyHandOnInteraction : BaseOverrideModifyHandOnInteraction
    {
    }
}
