using UnityEngine;
using UnityEngine.UI;
using NorviMex.Tools.Localization;

namespace NorviMex.Tools.Localization
{
	/// <summary>
	/// This class is implemented to deal with variable languages in unity.
	/// </summary>
    public class ImmersiveUILocalisation : MonoBehaviour
    {
        #region Public Members
        public Text startButtonUI;
		private LanguageCode startButton;
        public Text parametterButtonUI;
		private LanguageCode parametter;
        public Text vrViewButtonUI;
		private LanguageCode vrViewButton;
        public Text yesUI1;
        public Text yesUI2;
		private LanguageCode yes;
        public Text noUI1;
        public Text noUI2;
		private LanguageCode no;
        public Text applyUI;
		private LanguageCode apply;
        public Text defaultUI;
		private LanguageCode def;
        public Text warningApplyUI;
		private LanguageCode warningApply;
        public Text warningDefaultUI;
		private LanguageCode warningDefault;
        public Text adUI;
		private LanguageCode ad;
        public Text returnUI;
		private LanguageCode back;
        #endregion

        #region Private Members
		private void Awake()
		{
			//If it's the first time language shows up on screen, find the current language
			_ = LanguageManager.CurrentLanguage;
		}
        #endregion

        #region Action Methods
		//Necessary to update the text each time the language changed
        private void OnEnable()
        {
            //Update LanguageCode for every text
			InitialiseCode();
			//Sets right language on all text
            InitialiseText();

            //Adds the delegate function to the LanguageChanged event. When the language is changed, the text is updated.
            LanguageManager.LanguageChanged += InitialiseText;
        }

        private void OnDisable()
        {
            //Removes the delegate function from the LanguageChanged event.
            LanguageManager.LanguageChanged -= InitialiseText;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// This method gets the value of the codes
        /// </summary>
		private void InitialiseCode()
		{
			startButton = new LanguageCode(LanguageManager.GetCode("ui_menu_start"));
			yes = new LanguageCode(LanguageManager.GetCode("ui_menu_yes"));
			no = new LanguageCode(LanguageManager.GetCode("ui_menu_no"));
			apply = new LanguageCode(LanguageManager.GetCode("ui_menu_apply"));
			def = new LanguageCode(LanguageManager.GetCode("ui_menu_default"));
			warningApply = new LanguageCode(LanguageManager.GetCode("ui_menu_warning_apply"));
			warningDefault = new LanguageCode(LanguageManager.GetCode("ui_menu_warning_default"));
			parametter   = new LanguageCode(LanguageManager.GetCode("ui_menu_options"));
			vrViewButton = new LanguageCode(LanguageManager.GetCode("ui_vr_view"));
			ad = new LanguageCode(LanguageManager.GetCode("ui_ad"));
			back = new LanguageCode(LanguageManager.GetCode("ui_menu_return"));
		}
        /// <summary>
        /// gets the right text and applies it to the different canvas 
        /// </summary>
		private void InitialiseText()
		{
			if(startButtonUI) { startButtonUI.text = startButton; }
			if(yesUI1) { yesUI1.text = yes; }
			if(yesUI2) { yesUI2.text = yes; }
			if(noUI1) { noUI1.text = no; }
			if(noUI2) { noUI2.text = no; }
			if(applyUI) { applyUI.text = apply; }
			if(defaultUI) { defaultUI.text = def; }
			if(warningApplyUI) { warningApplyUI.text = warningApply; }
			if(warningDefaultUI) { warningDefaultUI.text = warningDefault; }
			if(parametterButtonUI) { parametterButtonUI.text = parametter; }
			if(vrViewButtonUI) { vrViewButtonUI.text = vrViewButton; }
			if(adUI) { adUI.text = ad; }
			if(returnUI) { returnUI.text = back; }
		}
        #endregion

    }

}
