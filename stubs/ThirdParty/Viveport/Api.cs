// Stand-in for the HTC Viveport SDK's Viveport.Api: the SDK starts (for a non-empty app id) and shuts down,
// but its licence server always refuses: GetLicense answers OnFailure, never OnSuccess. Nothing leaves the machine.
namespace Viveport
{
    public delegate void StatusCallback(int nResult);

    public class Api
    {
        private const int NOT_INITIALISED = -1;
        private const int LICENSE_REFUSED = 403;

        private static string initialisedAppId;

        public abstract class LicenseChecker
        {
            public abstract void OnSuccess(long issueTime, long expirationTime, int latestVersion, bool updateRequired);
            public abstract void OnFailure(int errorCode, string errorMessage);
        }

        public static int Init(StatusCallback callback, string appId)
        {
            int result = string.IsNullOrEmpty(appId) ? NOT_INITIALISED : 0;
            if (result == 0) initialisedAppId = appId;
            callback?.Invoke(result);
            return result;
        }

        public static int Shutdown(StatusCallback callback)
        {
            int result = initialisedAppId == null ? NOT_INITIALISED : 0;
            initialisedAppId = null;
            callback?.Invoke(result);
            return result;
        }

        public static void GetLicense(LicenseChecker checker, string appId, string appKey)
        {
            if (initialisedAppId == null || initialisedAppId != appId) checker.OnFailure(NOT_INITIALISED, "Viveport is not initialised for " + appId);
            else checker.OnFailure(LICENSE_REFUSED, "The licence server refused the licence of " + appId);
        }
    }
}
