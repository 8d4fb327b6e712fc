/*
 * Fills a popup's Text and Image from an OnNewPopup event. The text is the message when one is
 * present; otherwise it is the localized sentence for the code. The sprite and tint are chosen by
 * popup type from the pairs set in the inspector.
 */
using UnityEngine.UI;
using UnityEngine;

namespace NorviMex.Tools.UI
{
    public class PopUpReferences : MonoBehaviour
    {
        public Sprite goodSprite;
        public Sprite warningSprite;
        public Sprite errorSprite;
        public Sprite infoSprite;

        public Color goodColor;
        public Color warningColor;
        public Color errorColor;
        public Color infoColor;

        public Image image;
        public Text text;

        public void Initialize(OnNewPopup info)
        {
            // The localized lookup always runs, and a non-empty message then overwrites it. So a
            // message-only popup, whose code is 0, still performs a lookup for code 0.
            text.text = Localization.LanguageManager.GetSentence(info.code);

            if (!string.IsNullOrEmpty(info.message))
                text.text = info.message;

            switch (info.type)
            {
                case PopupType.Good:
                    image.sprite = goodSprite;
                    image.color = goodColor;
                    break;
                case PopupType.Warning:
                    image.sprite = warningSprite;
                    image.color = warningColor;
                    break;
                case PopupType.Error:
                    image.sprite = errorSprite;
                    image.color = errorColor;
                    break;
                case PopupType.Info:
                    image.sprite = infoSprite;
                    image.color = infoColor;
                    break;
                // Any other type leaves the image's sprite and colour unchanged.
                default:
                    break;
            }
        }
    }
}
