using System;
using UnityEngine;

namespace NorviMex.Tools.Localization
{
    /// <summary>A handle to one sentence of the table: gives its text, or its voice clip, in the current language.</summary>
    [Serializable]
    public class LanguageCode
    {
        [SerializeField] private int code = -1;

        public int Code { get { return code; } }

        public LanguageCode() { }

        public LanguageCode(int code)
        {
            this.code = code;
        }

        public static implicit operator string(LanguageCode languageCode)
        {
            return LanguageManager.GetSentence(languageCode.code);
        }

        public static implicit operator AudioClip(LanguageCode languageCode)
        {
            return LanguageManager.GetVoice(languageCode.code);
        }
    }
}
