/*
 * Contract for a parameterless check that answers true or false.
 */
namespace NorviMex.Tools.BasicInteractions
{
    public interface ICondition
    {
        bool CheckCondition();
    }
}
