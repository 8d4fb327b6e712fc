using System.Reflection;
using NorviMex.Tools.Errors;
using UnityEngine;

namespace NorviMex.Example
{
    public static partial class Scenes
    {
        /// <summary>004's example of the types of checkers: an ErrorChecker per built-in check, each checking on Start.</summary>
        private static void BuildErrors()
        {
            foreach (string check in new[] { "Battery", "Internet", "Permission", "Website", "Boolean" })
            {
                ErrorChecker checker = Create("Check" + check).AddComponent<ErrorChecker>();
                SetField(checker, "checkErrorOnStart", true);
                SetField(checker, "selectedError", Resources.Load<ErrorInstanceCheckable>("ErrorTool/ErrorsCheckable/" + check));
            }
        }

        /// <summary>What the inspector does: sets a serialized field, private ones too.</summary>
        public static void SetField(object target, string field, object value)
            => target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }
}
