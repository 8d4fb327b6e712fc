// Stands in for the localisation module's LanguageManager (issue 4) until it lands: only the calls 012 makes.
namespace NorviMex.Tools.Localization
{
    public static class LanguageManager
    {
        public static string CurrentLanguage { get; set; }
    }
}
