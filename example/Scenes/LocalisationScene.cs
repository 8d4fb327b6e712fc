/*
 * Builds the localisation scene: two example scripts get their sentence code by overwriting
 * serialized fields from JSON, and a canvas holds a prefixed level label and a menu whose label
 * fields are filled by reflection.
 */
using System.Reflection;
using NorviMex.Tools.Localization;
using NorviMex.Tools.Localization.Example;
using UnityEngine;
using UnityEngine.UI;

namespace NorviMex.Example
{
    public static partial class Scenes
    {
        /// <summary>011's localisation examples and labels: each follows the current language (keys F and E change it).</summary>
        private static void BuildLocalisation()
        {
            GameObject example = Create("Example");
            example.AddComponent<AudioSource>();
            // FromJsonOverwrite sets only the fields the JSON names, so the script keeps its other
            // defaults. GetCode's result is spliced in unquoted, so it must read as a JSON value.
            JsonUtility.FromJsonOverwrite("{\"sentenceWelcome\":{\"code\":" + LanguageManager.GetCode("example_welcome") + "}}",
                example.AddComponent<ExampleScript>());
            GameObject exampleAuto = Create("ExampleAuto");
            exampleAuto.AddComponent<AudioSource>();
            JsonUtility.FromJsonOverwrite("{\"sentenceHello\":{\"code\":" + LanguageManager.GetCode("example_hello") + "}}",
                exampleAuto.AddComponent<ExampleScriptAuto>());

            GameObject canvas = Create("Canvas");
            LocalizationText level = Create("Level", canvas.transform).AddComponent<LocalizationText>();
            level.AddBefore = "1 - ";
            level.SetCode(LanguageManager.GetCode("ui_menu_start"), false);
            GameObject menu = Create("Menu", canvas.transform);
            ImmersiveUILocalisation labels = menu.AddComponent<ImmersiveUILocalisation>();
            // GetFields returns every public field, so each gets a child object of that name with
            // a Text; a field whose type cannot hold a Text makes SetValue throw.
            foreach (FieldInfo field in typeof(ImmersiveUILocalisation).GetFields())
                field.SetValue(labels, Create(field.Name, menu.transform).AddComponent<Text>());
        }
    }
}
