/*
 * Contract for events: a string key that routes them to listeners, plus an equality check.
 */
namespace NorviMex.Tools.Core.Event
{
    public interface IEvent
    {
        string GetKey();
        bool IsEquals(IEvent evt);
    }
}
