// Stand-in for Unity's UnityEngine.TouchScreenKeyboard (UnityEngine.CoreModule): an on-screen keyboard holding
// its text and selection; nothing is shown.
namespace UnityEngine
{
    public class TouchScreenKeyboard
    {
        public string text { get; set; }
        public bool active { get; set; }
        public RangeInt selection { get; set; }
        public Status status { get; set; } = Status.Visible;
        public static bool isSupported => false;
        public static bool visible { get; private set; }
        public static bool hideInput { get; set; }

        /// <summary>
        /// Ignores every option but text and shows no keyboard; it only sets visible and returns an
        /// active keyboard with the caret after the text, whereas Unity opens the on-screen
        /// keyboard where it is supported.
        /// </summary>
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType = TouchScreenKeyboardType.Default,
            bool autocorrection = true, bool multiline = false, bool secure = false, bool alert = false, string textPlaceholder = "",
            int characterLimit = 0)
        {
            visible = true;
            return new TouchScreenKeyboard { text = text ?? string.Empty, active = true, selection = new RangeInt((text ?? string.Empty).Length, 0) };
        }

        public enum Status
        {
            Visible = 0,
            Done = 1,
            Canceled = 2,
            LostFocus = 3
        }
    }

    public enum TouchScreenKeyboardType
    {
        Default = 0,
        ASCIICapable = 1,
        NumbersAndPunctuation = 2,
        URL = 3,
        NumberPad = 4,
        PhonePad = 5,
        NamePhonePad = 6,
        EmailAddress = 7,
        Social = 9,
        Search = 10,
        DecimalPad = 11
    }
}
