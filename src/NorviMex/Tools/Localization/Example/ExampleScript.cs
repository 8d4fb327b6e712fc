/*
 * Reads a localized welcome entry as both text and an audio clip, re-reads it after each language
 * change event, and lets the F and E keys switch the current language.
 */
using UnityEngine;


namespace NorviMex.Tools.Localization.Example
{
    public class ExampleScript: MonoBehaviour
    {
        [SerializeField] private LanguageCode sentenceWelcome;
        AudioSource audioSource;
        string textWelcome;

        void Start()
        {
            audioSource = GetComponent<AudioSource>();
            textWelcome = sentenceWelcome;
            audioSource.clip = sentenceWelcome;

           // This is a static event, so the unsubscription in OnDestroy keeps the event from
           // holding on to this destroyed component.
           LanguageManager.LanguageChanged += OnLanguageChanged;
        }
        
        void OnLanguageChanged()
        {
            audioSource.clip = sentenceWelcome;
            textWelcome = sentenceWelcome;
            Debug.Log(textWelcome);
            audioSource.Play();
        }
        
        void OnDestroy()
        {
            NorviMex.Tools.Localization.LanguageManager.LanguageChanged -= OnLanguageChanged;
        }



        void Update()
        {
            // F takes priority when both keys go down in the same frame.
            if (Input.GetKeyDown(KeyCode.F))
            {
                LanguageManager.CurrentLanguage = "french";
            }
            else if (Input.GetKeyDown(KeyCode.E))
            {
                LanguageManager.CurrentLanguage = "english";
            }
        }
    }
}
