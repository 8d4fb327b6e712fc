// Stands in for 006's DynamicValue until the error tool (issue 3) compiles: only the calls 012 makes.
namespace NorviMex.Tools.Errors
{
    public class DynamicValue
    {
        public DynamicValue(string firstKey, string firstValue)
        {
        }
    }
}
