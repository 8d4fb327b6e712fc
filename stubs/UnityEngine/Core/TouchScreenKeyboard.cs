// Stand-in for Unity's TouchScreenKeyboard: the operating system's on-screen keyboard. There is none here
// (no touch screen, no OS keyboard): Open opens nothing.
namespace UnityEngine
{
    public enum TouchScreenKeyboardType
    {
        Default = 0
    }

    public class TouchScreenKeyboard
    {
        public static bool hideInput { get; set; }

        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline,
            bool secure, bool alert, string textPlaceholder, int characterLimit) => null;
    }
}
