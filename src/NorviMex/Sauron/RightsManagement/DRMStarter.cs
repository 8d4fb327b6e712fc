/*
 * MonoBehaviour that calls DRMManager login on Start when _loginOnStart is true. It relays a
 * successful login or logout to the OnConnected and OnDisconnected UnityEvents.
 */
using UnityEngine;
using UnityEngine.Events;


namespace NorviMex.Sauron.RightsManagement
{
    public class DRMStarter : MonoBehaviour
    {
        protected bool _loginOnStart = true;
        public bool LoginOnStart => _loginOnStart;

        public UnityEvent OnConnected;
        public UnityEvent OnDisconnected;

        private void Start()
        {
            if (_loginOnStart) TryLogin();
        }

        public void TryLogin()
        {
            // Only a success callback is passed, so a failed login raises neither event.
            DRMManager.Instance.Login(
            () => {
                OnConnected?.Invoke();
            });
        }

        public void TryLogout()
        {
            DRMManager.Instance.Logout(
            () => {
                OnDisconnected?.Invoke();
            });
        }
    }
}
