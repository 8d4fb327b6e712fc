/*
 * Runs the language manager through the localisation scene. The tests switch the current language,
 * look up sentences by key code, list the languages and their flags, and check that the example
 * components and the UI labels follow the language. Start loads the named scene. The third test
 * sets the UI culture only around Start, so only the language chosen at start can depend on it.
 */
using System;
using System.Globalization;
using System.Reflection;
using NorviMex.Example;
using NorviMex.Tools.Localization;
using NorviMex.Tools.Localization.Example;
using UnityEngine;
using Xunit;

namespace NorviMex.Tests
{
    public class LocalisationTests : EngineTest
    {
        [Fact]
        public void ChoosingALanguageRaisesTheEventAndGivesItsSentences()
        {
            Start("localisation");
            int changes = 0;
            // The handler counts each LanguageChanged raise, so the asserts below can tell a real
            // switch from a refused one.
            LanguageManager.LanguageChanged += () => changes++;

            LanguageManager.CurrentLanguage = "french";
            Assert.Equal(1, changes);
            Assert.Equal("Oui", LanguageManager.GetSentence(LanguageManager.GetCode("ui_menu_yes")));
            Assert.Equal("Bonjour, ravi de vous voir !", LanguageManager.GetSentence(LanguageManager.GetCode("example_hello")));
            // An unknown key gives the code -1, and looking up -1 gives an empty string instead of
            // throwing.
            Assert.Equal(-1, LanguageManager.GetCode("no_such_key"));
            Assert.Equal("", LanguageManager.GetSentence(-1));

            // A language that is not in the list leaves both the current language and the counter
            // unchanged, so the counter stays at 1.
            LanguageManager.CurrentLanguage = "klingon";
            Assert.Equal(1, changes);
            Assert.Equal("french", LanguageManager.CurrentLanguage);
        }

        [Fact]
        public void LanguagesListIsTheCallersCopyAndFlagsMayBeMissing()
        {
            string[] names = LanguageManager.GetLanguagesName();
            Assert.Equal(new[] { "english", "french" }, names);
            // The returned array is reversed to show that it belongs to the caller, and the
            // manager keeps working as before.
            Array.Reverse(names);
            LanguageManager.CurrentLanguage = "english";
            Assert.Equal("Yes", LanguageManager.GetSentence(LanguageManager.GetCode("ui_menu_yes")));
            Assert.NotNull(LanguageManager.GetFlag("french"));
            // An unknown language gives a null flag instead of an exception.
            Assert.Null(LanguageManager.GetFlag("klingon"));
        }

        [Fact]
        public void ExamplesFollowTheSystemLanguageAtStartThenTheKeys()
        {
            CultureInfo culture = CultureInfo.CurrentUICulture;
            // The culture is restored in finally, so a failing Start cannot leave later code
            // running under fr-FR.
            CultureInfo.CurrentUICulture = new CultureInfo("fr-FR");
            try { Start("localisation"); }
            finally { CultureInfo.CurrentUICulture = culture; }
            Assert.Equal("french", LanguageManager.CurrentLanguage);
            Assert.Equal("example_welcome_french", Host.Find<AudioSource>("Example").clip.name);
            Assert.Equal("example_hello_french", Host.Find<AudioSource>("ExampleAuto").clip.name);
            Assert.Equal("Bienvenue !", TextOf(Host.Find<ExampleScript>("Example")));

            // A press and a release of E, then one frame, are expected to switch both examples
            // from French to English. The clip names carry the language as a suffix.
            Input.SimulateKey(KeyCode.E, true);
            Input.SimulateKey(KeyCode.E, false);
            PlayerLoopStandIn.Frame();
            Assert.Equal("example_welcome_english", Host.Find<AudioSource>("Example").clip.name);
            Assert.Equal("example_hello_english", Host.Find<AudioSource>("ExampleAuto").clip.name);
            Assert.Equal("Welcome!", TextOf(Host.Find<ExampleScript>("Example")));
            Assert.Equal("Hello, nice to see you!", TextOf(Host.Find<ExampleScriptAuto>("ExampleAuto")));
        }

        [Fact]
        public void LabelsShowTheCurrentLanguageAndChangeWithIt()
        {
            Start("localisation");
            LanguageManager.CurrentLanguage = "english";
            // Show returns a text dump with one line per object path and its text, and the
            // Contains checks match against it.
            string screen = Host.Show();
            Assert.Contains("Canvas/Level  text=\"1 - Start\"", screen);
            Assert.Contains("Canvas/Menu/noUI2  text=\"No\"", screen);

            LanguageManager.CurrentLanguage = "french";
            screen = Host.Show();
            Assert.Contains("Canvas/Level  text=\"1 - Démarrer\"", screen);
            Assert.Contains("Canvas/Menu/noUI2  text=\"Non\"", screen);
            Assert.Contains("Canvas/Menu/returnUI  text=\"Retour\"", screen);
        }

        /// <summary>
        /// Reads the private textWelcome field by reflection, because both example types keep their
        /// shown text there. A type without that field makes GetValue fail on a null FieldInfo.
        /// </summary>
        private static string TextOf(MonoBehaviour example)
            => (string)example.GetType().GetField("textWelcome", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(example);
    }
}
