/*
 * Logs and displays errors: Log fills dynamic keys, records the error in History and shows it on a
 * UI panel, a scene panel or both according to the settings. Only one error is shown at a time;
 * others wait in a queue until a panel's continue action calls OnUIContinue, which shows the next
 * one or, with the queue empty, destroys the panels and any EventSystem made here. The HasError
 * overloads turn a checkable, a boolean function or a throwing action into a logged error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

namespace NorviMex.Tools.Errors
{
    public static class ErrorTool
    {
        // internals
        #region Panel
        private const string PANEL_UI_NAME = "PB_DISPLAY_UI";
        private const string PANEL_SCENE_NAME = "PB_DISPLAY_UI_VR";

        /// <summary>
        /// Panel instances are made on first use and kept across scene loads until the queue
        /// empties.
        /// </summary>
        private static ErrorInterface uiInterface;
        private static ErrorInterface sceneInterface;
        private static EventSystem eventSystem;
        #endregion
        #region History
        /// <summary>
        /// History container, persistent !
        /// </summary>
        public static ErrorHistory History { get; private set; } = new ErrorHistory(true);

        /// <summary>
        /// Settings as property
        /// </summary>
        private static ErrorGlobalSettings _settings;
        /// <summary>
        /// Falls back to a new default instance, with mode Everything and console logging off,
        /// whenever nothing has been assigned.
        /// </summary>
        public static ErrorGlobalSettings Settings
        {
            get
            {
                if (_settings == null)
                {
                    _settings = new ErrorGlobalSettings();
                }
                return _settings;
            }
            set => _settings = value;
        }

        /// <summary>
        /// First in, first out: OnUIContinue takes index 0.
        /// </summary>
        private static List<ErrorData> errorQueue = new List<ErrorData>();
        #endregion

        // errors
        #region Self
        private static ErrorData errorSelf = new ErrorData()
        {
            code = "ERT-001",
            message = "Unexpected error happened in ERT module. Contact support if it affect your experience.",
            externalLink = "https://norvimex.example",
            forceExit = false,
        };
        #endregion

        #region Log
        public static bool EnableLogToUnity = true;
        /// <summary>
        /// True while a panel is showing an error; while it is set, errors are queued instead of
        /// shown.
        /// </summary>
        public static bool IsErrorDisplayed { get; private set; }

        /// <summary>
        /// Log and Display Error.
        /// </summary>
        /// <param name="error"></param>
        public static void Log(ErrorData error, DynamicValue @dynamic = null)
        {
            // If message has dynamic key
            if (HasDynamicValues(error.message) && @dynamic != null && @dynamic.HasAnyValues())
            {
                // fix the mutable value
                error.message = ProcessDynamicValues(error.message, @dynamic);
            }
            // Pushed after substitution, so the history keeps the filled message; every call is
            // recorded, even one that ends up queued.
            History.Push(error);
            _Log(error);
        }

        private static void _Log(ErrorData error)
        {
            if (IsErrorDisplayed)
            {
                errorQueue.Add(error);
                return;
            }

            // Set before showing, so an error logged during Show is queued.
            IsErrorDisplayed = true;

            // Log To Unity Editor
            if (Settings.logToUnity)
            {
                LogToUnity(error);
            }
            
            // Any mode but None makes sure an EventSystem exists before a panel shows.
            if (!Settings.InterfaceMode.Equals(UIMode.None))
            {
                // if no displayed
                TryCreateEventSystem();
            }

            bool shown = false;
            // Flag test: Everything (3) includes both UI (1) and Scene (2), so both panels show
            // the same error.
            if ((Settings.InterfaceMode & UIMode.UI) == UIMode.UI && TryCreateUI())
            {
                uiInterface.Show(error);
                shown = true;
            }

            if((Settings.InterfaceMode & UIMode.Scene) == UIMode.Scene && TryCreateScene())
            {
                sceneInterface.Show(error);
                shown = true;
            }

            // no panel to continue from: the next error is logged at once
            if (!shown)
            {
                IsErrorDisplayed = false;
            }
        }

        private static string ProcessDynamicValues(string message, DynamicValue @dynamic)
        {
            // wrap keys as %...%
            var dynamics = @dynamic.GetArray();
            foreach (var dyn in dynamics)
            {
                // The loop variable cannot be assigned, so a copy takes the wrapped key.
                var realDyn = dyn;
                if (!string.IsNullOrWhiteSpace(dyn.key))
                {
                    // A missing % is added on either side: "battery" and "%battery" both become
                    // "%battery%".
                    if (!realDyn.key.StartsWith('%'))
                    {
                        realDyn.key = '%' + realDyn.key;
                    }
                    if (!realDyn.key.EndsWith('%'))
                    {
                        realDyn.key = realDyn.key + '%';
                    }
                    // Replaces every occurrence regardless of case; a key absent from the message
                    // changes nothing.
                    message = message.Replace(realDyn.key, realDyn.value, StringComparison.OrdinalIgnoreCase);
                }

            }
            return message;
        }
        private static bool HasDynamicValues(string message)
        {
            // Needs at least two % signs: "Battery level is low %battery%%" has three and passes,
            // while a message with one is never substituted.
            return message.Where(x => x == '%').Count() > 1;
        }
        #endregion

        /// <summary>
        /// Async methods with custom Action
        /// </summary>
        /// <param name="checkable"></param>
        /// <param name="Callback"></param>
        public static void HasError(ErrorInstanceCheckable checkable, Action<bool> Callback=null)
        {
            if (checkable != null)
            {
                // GetDynamicValue is read only after a positive result, so it sees the state the
                // check just stored.
                checkable.IsErrorExisting((bool errorExist) => {
                    if (errorExist)
                        Log(checkable.GetData(), checkable.GetDynamicValue());

                    // The caller's callback runs after Log, once the error is recorded and shown
                    // or queued.
                    Callback?.Invoke(errorExist);
                });
            }
            else
            {
                // A null checkable counts as no error.
                Callback?.Invoke(false);
            }
        }

        /// <summary>
        /// Method with condition method, example :
        /// 
        /// ErrorTool.HasError(()=> { return YourMethodHandlingError(); }, new ErrorData {...});
        /// </summary>
        /// <param name="execute"></param>
        /// <param name="error"></param>
        public static bool HasError(Func<bool> execute, ErrorData error, DynamicValue @dynamic = null)
        {
            // A null function counts as failure; true means an error was logged.
            if (execute is null || execute.Invoke() == false)
            {
                Log(error, @dynamic);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Method with Try/catch behaviour
        /// </summary>
        /// <param name="execute"></param>
        /// <param name="error"></param>
        public static bool HasError(Action execute, ErrorData error, DynamicValue @dynamic = null)
        {
            try
            {
                execute();
            }
            catch
            {
                // The exception itself is discarded; only the given error is logged and true
                // returned.
                Log(error, @dynamic);
                return true;
            }
            return false;
        }

        #region Tools
        private static void LogToUnity(ErrorData error)
        {
            // For code 407 this gives "407 - " followed by the message and then the link, each
            // followed by a newline when not blank.
            string realMessage = error.code.ToString() + " - ";
            string lineReturn = Environment.NewLine;
            if (!string.IsNullOrWhiteSpace(error.message))
            {
                realMessage += error.message + lineReturn;
            }
            if (!string.IsNullOrWhiteSpace(error.externalLink))
            {
                realMessage += error.externalLink + lineReturn;
            }
            Debug.LogError(realMessage);
        }
        #endregion

        #region Interface
        private static bool TryCreateEventSystem()
        {
            // An EventSystem already current in the scene is used as is.
            if (EventSystem.current != null)
            {
                return true;
            }

            // One made here is reused and kept across scene loads until the queue empties.
            if (eventSystem == null)
            {
                GameObject evtSystem = new GameObject("EventSystem");
                GameObject.DontDestroyOnLoad(evtSystem);
                eventSystem = evtSystem.AddComponent<EventSystem>();
                evtSystem.AddComponent<StandaloneInputModule>();
            }
            EventSystem.current = eventSystem;
            return true;
        }
        private static bool TryCreateUI()
        {
            if (uiInterface != null)
            {
                return true;
            }


            // Loaded by name from a Resources folder; with no prefab there, this panel is skipped.
            var res = Resources.Load<ErrorInterface>(PANEL_UI_NAME);
            if (res == null)
            {
                return false;
            }

            uiInterface = GameObject.Instantiate(res);
            if (uiInterface == null)
            {
                return false;
            }
            // Continuing on either panel hides both and moves the queue on.
            uiInterface.SetCallback(() => { 
                OnUIContinue();
            });
            // Hidden until Show is called.
            uiInterface.gameObject.SetActive(false);
            GameObject.DontDestroyOnLoad(uiInterface.gameObject);
            return true;
        }
        private static bool TryCreateScene()
        {
            if (sceneInterface != null)
            {
                return true;
            }


            var res = Resources.Load<ErrorInterface>(PANEL_SCENE_NAME);
            if (res == null)
            {
                return false;
            }

            sceneInterface = GameObject.Instantiate(res);
            if (sceneInterface == null)
            {
                return false;
            }
            sceneInterface.SetCallback(() => {
                OnUIContinue();
            });
            sceneInterface.gameObject.SetActive(false);
            GameObject.DontDestroyOnLoad(sceneInterface.gameObject);
            return true;
        }


        /// <summary>
        /// Destroying everything when the queue is empty means the next error makes fresh panels
        /// and, if none is current, a fresh EventSystem.
        /// </summary>
        private static void CleanupInstanciatedObjects()
        {
            if (eventSystem != null)
            {
                GameObject.Destroy(eventSystem.gameObject);
                eventSystem = null;
            }

            // if error displayed has been called throught errorQueue
            if (uiInterface != null)
            {
                GameObject.Destroy(uiInterface.gameObject);
                uiInterface = null;
            }
            if (sceneInterface != null)
            {
                GameObject.Destroy(sceneInterface.gameObject);
                sceneInterface = null;
            }
        }
        private static void OnUIContinue()
        {
            if (sceneInterface != null)
            {
                sceneInterface.Hide();
            }
            if (uiInterface != null)
            {
                uiInterface.Hide();
            }


            IsErrorDisplayed = false;
            if (errorQueue.Count > 0)
            {
                // The oldest queued error is shown next; it was already added to History when
                // first logged.
                ErrorData err = errorQueue[0];
                errorQueue.RemoveAt(0);
                _Log(err);
            }
            else
            {
                CleanupInstanciatedObjects();
            }
        }
        #endregion

        /// <summary>
        /// Flags values combine bitwise; Everything equals UI | Scene.
        /// </summary>
        [Flags]
        public enum UIMode
        {
            None = 0,
            UI = 1,
            Scene = 2,
            Everything = 3,
        }
    }
}
