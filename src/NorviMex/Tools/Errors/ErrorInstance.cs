using System;
using UnityEngine;

namespace NorviMex.Tools.Errors
{
    public class ErrorInstance : ScriptableObject
    {
        [SerializeField]
        [Header("Error")]
        protected ErrorData data;

        public virtual ErrorData GetData()
        {
            return data;
        }
    }

    public abstract class ErrorInstanceCheckable : ErrorInstance
    {

        [SerializeField]
        [Header("Scriptable Instance")]
        protected bool onAppStartCheck = false;
        [SerializeField]
        protected int onAppStartPriority = 0;

        /// <summary>
        /// Async method to implement for dynamic error check.
        /// </summary>
        /// <param name="Callback">Return true when error is positive.</param>
        public abstract void IsErrorExisting(Action<bool> Callback);

        #region Start Check
        /// <summary>
        /// Tells if error must be triggered on application start.
        /// </summary>
        public bool IsCheckedOnAppStart()
        {
            return onAppStartCheck;
        }

        /// <summary>
        /// Get Error Priority.
        /// The more it is, the sooner it is displayed
        /// </summary>
        public int GetErrorPriority()
        {
            return onAppStartPriority;
        }
        #endregion

        #region Dynamic
        public virtual DynamicValue GetDynamicValue()
        {
            return null;
        }
        #endregion
    }
}
