using UnityEngine;
using NorviMex.Tools.Localization;

namespace NorviMex.Tools.Localization.Example
{
    public class ExampleScriptAuto : MonoBehaviour
    {
        [SerializeField] private LanguageAuto sentenceHello;
        AudioSource audioSource;
        string textWelcome;

        void Start()
        {
            audioSource = GetComponent<AudioSource>();
            sentenceHello.RegisterCallback(RefreshLocalization);
        }
        
        void RefreshLocalization()
        {
            textWelcome = (LanguageCode)sentenceHello;
            Debug.Log(textWelcome);
            audioSource.clip = (LanguageCode)sentenceHello;
            audioSource.Play();
        }
    }
}
