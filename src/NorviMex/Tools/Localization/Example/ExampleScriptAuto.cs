/*
 * Hands a callback to a serialized LanguageAuto entry; the callback loads the entry's text and
 * audio clip, logs the text and plays the clip.
 */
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
            // The callback reads audioSource, so it is fetched before the callback is registered.
            audioSource = GetComponent<AudioSource>();
            sentenceHello.RegisterCallback(RefreshLocalization);
        }
        
        void RefreshLocalization()
        {
            textWelcome = sentenceHello;
            Debug.Log(textWelcome);
            audioSource.clip = sentenceHello;
            audioSource.Play();
        }
    }
}
