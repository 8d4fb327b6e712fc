using System;

namespace NorviMex.Sauron.RightsManagement
{
    /// <summary>
    /// A rights management system: signs the user in and tells if the product may be used
    /// </summary>
    public interface IDRM
    {
        void Login(Action SuccessCallback, Action<RequestError> ErrorCallback = null);
        void Logout(Action SuccessCallback, Action<RequestError> ErrorCallback = null);
        void IsAuthorized(Action SuccessCallback, Action<RequestError> ErrorCallback = null);
        void IsAuthorizedPassive(Action SuccessCallback, Action<RequestError> ErrorCallback = null);
        bool IsRequestRunning();
        bool IsConnected();
        void OnBeginExercice();
        void OnEndExercice();
        void OnApplicationClose();
        DRMEnum GetDRMEnum();
    }
}
