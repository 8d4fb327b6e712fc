/*
 * Adds nothing to BaseOverrideModifyHandOnInteraction; only its type is distinct.
 */
namespace NorviMex.Tools.Hands.Usage
{
    public class OverrideUseModifyHandOnInteraction : BaseOverrideModifyHandOnInteraction
    {
    }
}
