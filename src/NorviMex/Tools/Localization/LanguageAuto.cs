using System;

namespace NorviMex.Tools.Localization
{
    /// <summary>A sentence that calls its owner back now and on each language change.</summary>
    [Serializable]
    public class LanguageAuto : LanguageCode
    {
        public void RegisterCallback(Action callback)
        {
            LanguageManager.LanguageChanged += new LanguageManager.OnLanguageChanged(callback);
            callback();
        }
    }
}
