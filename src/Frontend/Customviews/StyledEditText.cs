using Android.Content;
using Android.Text;
using Android.Util;
using Android.Widget;

namespace Frontend.Customviews
{
    /// <summary>
    /// A text field in the application's styles; a wrong answer stays highlighted until the text is changed.
    /// </summary>
    public class StyledEditText : EditText
    {
        private const int PhoneMaxLength = 20;

        public StyledEditText(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            TextChanged += (sender, args) => ErrorHighlighted = false;
        }

        public bool ErrorHighlighted { get; set; }

        public void SetLpPhoneStyle()
        {
            SetFilters(new IInputFilter[] { new InputFilterLengthFilter(PhoneMaxLength) });
        }

        /// <summary>
        /// The sum to pay is shown, not typed.
        /// </summary>
        public void SetLpSumInputStyle()
        {
            KeyListener = null;
        }
    }
}
