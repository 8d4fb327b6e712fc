/*
 * Demonstrates the Sauron API from a Unity component. Awake initialises Sauron, and Start then
 * connects if autoLoggin is set, passing OnLogged and OnLoginError as the success and failure
 * callbacks. The other methods show device ID retrieval, product launch, self-update and local
 * property storage. Results come back through callbacks and are reported with IFLog or Debug.Log.
 */
using NorviMex.Sauron;
using NorviMex.Sauron.Database;
using NorviMex.Sauron.Launcher;
using NorviMex.Sauron.Log;
using UnityEngine;

namespace NorviMex.Sauron
{
    public class ExampleSauron : MonoBehaviour
    {
        /// <summary>
        /// Set in the Inspector; when true, Start connects without any other call.
        /// </summary>
        [Header("Debug")]
        public bool autoLoggin;
        
        /// <summary>
        /// Unity runs Awake before Start, so Initialise has been called by the time Start calls
        /// Connect.
        /// </summary>
        private void Awake()
        {
            Sauron.Initialise();
        }

        private void Start()
        {
            if(autoLoggin)
                Sauron.Connect(OnLogged, OnLoginError);
        }
        /// <summary>
        /// The first SystemApp getter called builds the raw ID, saves it and hashes it; the other
        /// getters then return the cached values.
        /// </summary>
        void LogUniqueID()
        {
            // Demonstration of different method to get a device id
            Debug.Log("Unity Legacy:" + SystemInfo.deviceUniqueIdentifier + 
                      "\nSAURON IDS:" +  
                      "\nRAW:" + SystemApp.GetRawDeviceID() + 
                      "\nMD5:" + SystemApp.GetDeviceID_MD5() + 
                      "\nSHA1:" + SystemApp.GetDeviceID_SHA1() + 
                      "\nSHA256:" + SystemApp.GetDeviceID_SHA256());
        }

        /// <summary>
        /// Connect calls this on failure; the RequestError carries the code and message and says
        /// whether the failure was network-side or server-side.
        /// </summary>
        private void OnLoginError(RequestError obj)
        {
            IFLog.Info = "Login error:" + obj.Message;
        }

        private void OnLogged()
        {
            IFLog.Info = "Logged in success";

            // Authorized products are requested only when ImmersiveDRM is in use; here the result
            // handler is empty and the second argument is null.
            if (Sauron.UsingImmersiveDRM)
            {
                Sauron.ImmersiveDRM.GetAuthorizedProducts((productList) =>
                {

                }, null);
            }
        }

        public void LaunchAnApp()
        {
            
            // 50 is the product identifier passed to the launcher, and the callback receives a
            // bool reporting success.
            ProductLauncher.LaunchProduct(50, success =>
            {
                IFLog.Info = "product launched -> " + success.ToString();
            });
        }

        public void SelfUpdate()
        {
            // DoSelfUpdate runs only inside the check's callback, and only when the check reports
            // an available update.
            ProductLauncher.CheckSelfUpdate(updateAvailable =>
            {
                if (updateAvailable)
                {
                    ProductLauncher.DoSelfUpdate(done =>
                    {
                        
                    });
                }
            });
        }

        /// <summary>
        /// Each setter stores a typed value under its key with no completion callback, and the
        /// stored string is read back through a callback.
        /// </summary>
        private void LocalDatabaseProperty()
        {
            // SharedData
            SharedData.SetPropertyString("TestKeyStr", "Hello world !", null);
            SharedData.SetPropertyInt("TestKeyInt", 101, null);
            SharedData.SetPropertyBool("TestKeyBool", true, null);
            SharedData.SetPropertyFloat("TestKeyFloat", 0.001f, null);
            SharedData.SetProperty("TestKeyObject", default(ProductData), null);
            SharedData.GetPropertyString("TestKeyStr", (value) =>
            {
                Debug.Log("Local saved:" + value);
            });
            // Removes the same five keys written above.
            SharedData.DeleteProperty("TestKeyStr", null);
            SharedData.DeleteProperty("TestKeyInt", null);
            SharedData.DeleteProperty("TestKeyBool", null);
            SharedData.DeleteProperty("TestKeyFloat", null);
            SharedData.DeleteProperty("TestKeyObject", null);
            
            // UserData
            UserData user = new UserData("support@company.example");
            // Per-user data is keyed by the identifier given to the UserData constructor, and
            // product data goes through the object returned by GetCurrent.
            user.SetData("UserMainHand", "Left", null);
            
            // ProductData
            ProductLocalData.GetCurrent().SetData("EnableTutorial", "false", null);
        }
    }
}
