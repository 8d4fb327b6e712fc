/*
 * Hand side selectors, plus the choice of showing a controller, a hand or nothing.
 */
namespace NorviMex.Tools.Hands
{
    public enum HandSide
    {
        Both,
        Left,
        Right
    }

    public enum ShowEnum
    {
        Controller,
        Hand,
        None
    }
}
