/*
 * Contract for targets that accept or refuse a detection attempt.
 */
namespace NorviMex.Tools.BasicInteractions.Gameplays.Detection
{
    public interface IDetectable
    {
        bool TryToDetect();
    }
}
