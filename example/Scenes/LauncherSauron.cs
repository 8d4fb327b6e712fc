using NorviMex.Sauron;
using NorviMex.Sauron.RightsManagement;
using UnityEngine;
using UnityEngine.UI;

namespace NorviMex.Example
{
    public static partial class Scenes
    {
        /// <summary>
        /// 012's part of the start (CYDATO starts Sauron and signs in): the credentials UI asks the mail and password
        /// (fields Mail, Password, or Pin, which open the VR keyboard; button SignIn) when no token is stored.
        /// A DRMStarter, disabled so that it does not sign in too at the start, backs the buttons SignOut and SignInAgain.
        /// </summary>
        private static void BuildLauncherSauron()
        {
            DRMStarter starter = Create("Account").AddComponent<DRMStarter>();
            starter.enabled = false;
            Create("SignOut", starter.transform).AddComponent<Button>().onClick.AddListener(starter.TryLogout);
            Create("SignInAgain", starter.transform).AddComponent<Button>().onClick.AddListener(starter.TryLogin);

            GameObject credentials = Create("Credentials");
            CredentialsUI ui = credentials.AddComponent<CredentialsUI>();
            GameObject panel = Create("Panel", credentials.transform);
            GameObject mailAndPassword = Create("MailAndPassword", panel.transform);
            GameObject pinGroup = Create("PinGroup", panel.transform);
            InputField password = VRField("Password", mailAndPassword.transform);
            password.contentType = InputField.ContentType.Password;
            SetField(ui, "panel", panel);
            SetField(ui, "mailAndPassword", mailAndPassword);
            SetField(ui, "mail", VRField("Mail", mailAndPassword.transform));
            SetField(ui, "password", password);
            SetField(ui, "pinGroup", pinGroup);
            SetField(ui, "pin", VRField("Pin", pinGroup.transform));
            SetField(ui, "validate", Create("SignIn", panel.transform).AddComponent<Button>());
            SetField(ui, "message", Create("Message", credentials.transform).AddComponent<Text>());
        }
    }
}
