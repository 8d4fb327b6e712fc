/*
 * Contract for components that run a detection, optionally returning its outcome.
 */
namespace NorviMex.Tools.BasicInteractions.Gameplays.Detection
{
    public interface IDetector
    {
        void Detect();
        DetectionInfo DetectWithResult();
    }
}
