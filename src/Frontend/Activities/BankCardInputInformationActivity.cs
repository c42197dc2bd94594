/*
 * Collects a new bank card's number, expiry and CVV for a payment and hands them to the backend
 * when the pay button is pressed. OnCreate reads the amount and whether to show it from the
 * launching intent, sets labels and length limits, and subscribes two TextChanged handlers that
 * reformat the input as the user types. The card number becomes groups of four digits, and the
 * expiry becomes two digits, a slash and two digits. Each handler detaches itself before rewriting
 * the text and reattaches afterwards, because setting Text raises TextChanged again. The card
 * number handler also relies on BeforeTextChanged having saved the previous text into
 * _prevCardNumberText.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.Text;
using Android.Views;
using Android.Widget;
using BackendLibrary;
using BackendLibrary.Utils.i18n;
using Frontend.Customviews;

namespace Frontend.Activities
{
    [Activity(Theme = "@style/SyveTorTheme", ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustResize, LaunchMode = Android.Content.PM.LaunchMode.SingleTop)]
    public class BankCardInputInformationActivity : BaseActivity
    {
        private StyledEditText _sumInput;
        private EditText _cardNumberInput;
        private EditText _actualityPeriodInput;
        private EditText _cvvInput;
        /// <summary>
        /// Card number text as it was just before the latest edit; set by the BeforeTextChanged
        /// handler and read by CardNumberInputOnTextChanged to check the character that sat before
        /// the cursor.
        /// </summary>
        private string _prevCardNumberText;

        protected override void OnCreate(Android.OS.Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.PaymentNewCardLayout);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.Title = I18N.PAYMENT;
            _showPointsAction = false;
            NavigationButtons = FindViewById<NavigationButtonsView>(Resource.Id.navigationButtons);

            var needToShowSumInput = Intent.GetBooleanExtra("NEED_TO_SHOW_SUM_INPUT", false);
            // Defaults to -1 when the intent carries no amount; the same value is shown in the sum
            // field and passed to the backend on pay.
            var sumInputAmount = Intent.GetDoubleExtra("SUM_INPUT_AMOUNT", -1);
            _sumInput = FindViewById<StyledEditText>(Resource.Id.sumInput);
            _sumInput.Text = sumInputAmount + LpBackend.Instance.CurrencyString;
            _sumInput.Visibility = needToShowSumInput ? ViewStates.Visible : ViewStates.Gone;
            _sumInput.SetLpSumInputStyle();

            _cardNumberInput = FindViewById<EditText>(Resource.Id.cardNumberInput);
            _actualityPeriodInput = FindViewById<EditText>(Resource.Id.actualityPeriodInput);
            _cvvInput = FindViewById<EditText>(Resource.Id.cvvInput);
            TextView aboutCvvText = FindViewById<TextView>(Resource.Id.aboutCvvText);
            CheckBox useAgain = FindViewById<CheckBox>(Resource.Id.useAgain);
            TextView rememberCardTitle = FindViewById<TextView>(Resource.Id.rememberCardTitle);
            TextView cardSecurityTitle = FindViewById<TextView>(Resource.Id.cardSecutiryTitle);
            aboutCvvText.Text = I18N.WHAT_IS_IT;
            cardSecurityTitle.Text = I18N.CREDIT_CARD_PCI_DSS_CERTIFIED;
            rememberCardTitle.Text = I18N.REMEMBER_THIS_CARD;
            _cardNumberInput.Hint = I18N.CREDIT_CARD_NUMBER;
            _actualityPeriodInput.Hint = I18N.CREDIT_CARD_DATE;
            _cvvInput.Hint = I18N.CREDIT_CARD_CVV;
            useAgain.Checked = true;

            aboutCvvText.Click += (sender, args) => LpBackend.Instance.OnClickedShowCVVHint();
            // The lambda reads the three fields and the checkbox at click time, so the backend
            // gets the text as displayed, including the spaces and slash added by the formatting
            // handlers.
            NavigationButtons.SetOneLongAccentButton(I18N.PAY.ToUpper(), (sender, args) =>
                LpBackend.Instance.OnClickedPayFromNewCardButton(_cardNumberInput.Text, _actualityPeriodInput.Text, _cvvInput.Text, useAgain.Checked, sumInputAmount));

            // Must run before TextChanged so the handler can compare against the text prior to
            // this edit.
            _cardNumberInput.BeforeTextChanged += (sender, args) => _prevCardNumberText = _cardNumberInput.Text;
            _cardNumberInput.TextChanged += CardNumberInputOnTextChanged;
            _actualityPeriodInput.TextChanged += ActualityPeriodInputOnTextChanged;
            // 19 fits 16 digits plus the three group spaces the formatter inserts; the 5 below
            // fits two digits, a slash and two digits.
            _cardNumberInput.SetFilters(new IInputFilter[] { new InputFilterLengthFilter(19) });
            _actualityPeriodInput.SetFilters(new IInputFilter[] { new InputFilterLengthFilter(5) });
            _cvvInput.SetFilters(new IInputFilter[] { new InputFilterLengthFilter(3) });

            var cvvParent = aboutCvvText.Parent as View;
            if (cvvParent != null)
            {
                // Posted so it runs after layout, when GetHitRect returns the view's real bounds
                // inside its parent.
                cvvParent.Post(() =>
                {
                    Rect cvvHintHitRect = new Rect();
                    aboutCvvText.GetHitRect(cvvHintHitRect);
                    // Widens the touch target by 8 pixels on each side; the parent forwards
                    // touches inside this rectangle to the CVV hint through the TouchDelegate.
                    cvvHintHitRect.Top -= 8;
                    cvvHintHitRect.Bottom += 8;
                    cvvHintHitRect.Left -= 8;
                    cvvHintHitRect.Right += 8;
                    TouchDelegate touchArea = new TouchDelegate(cvvHintHitRect, aboutCvvText);
                    cvvParent.TouchDelegate = touchArea;
                });
            }
        }

        private void CardNumberInputOnTextChanged(object sender, TextChangedEventArgs textChangedEventArgs)
        {
            // Detached while this method sets Text, otherwise each assignment would re-enter the
            // handler.
            _cardNumberInput.TextChanged -= CardNumberInputOnTextChanged;

            // Empty input needs no formatting; the handler is reattached before returning so later
            // typing is still formatted.
            if (string.IsNullOrWhiteSpace(_cardNumberInput.Text))
            {
                _cardNumberInput.TextChanged += CardNumberInputOnTextChanged;
                return;
            }

            int selectedTextPosition = _cardNumberInput.SelectionStart;
            // On a deletion that leaves the cursor right after where a space stood in the old
            // text, that space and the character after it are removed from the old text. Example:
            // old "1234 5678", backspace on '5' leaves the cursor at 5; old[4] is a space, so Text
            // becomes "1234678", later regrouped to "1234 678".
            if ((textChangedEventArgs.AfterCount < textChangedEventArgs.BeforeCount) && (selectedTextPosition > 1) &&
                (_prevCardNumberText[_cardNumberInput.SelectionStart - 1] == ' '))
            {
                _cardNumberInput.Text = _prevCardNumberText.Remove(selectedTextPosition - 1, 2);
            }
            // Converts the cursor offset in grouped text to the number of digits before it, since
            // every fifth character is a space: offset 7 in "1234 5678" gives 7 - 1 = 6.
            int position = selectedTextPosition - selectedTextPosition / 5;
            string typed = _cardNumberInput.Text.Replace(" ", "");
            var formatted = "";
            // Keeps digits only, dropping any other characters typed or pasted.
            foreach (var c in typed)
            {
                if (char.IsDigit(c))
                    formatted += c.ToString();
            }
            // Spaces go after the 4th, 8th and 12th digits; indices 9 and 14 allow for the spaces
            // already inserted.
            if (formatted.Length > 4)
            {
                formatted = formatted.Insert(4, " ");
            }
            if (formatted.Length > 9)
            {
                formatted = formatted.Insert(9, " ");
            }
            if (formatted.Length > 14)
            {
                formatted = formatted.Insert(14, " ");
            }
            _cardNumberInput.Text = formatted;
            // Maps the digit count back to a grouped offset, adding one space per full group of
            // four: 6 gives 6 + 1 = 7, then clamped to the new length.
            selectedTextPosition = position + position / 4;
            if (selectedTextPosition > _cardNumberInput.Text.Length)
                selectedTextPosition = _cardNumberInput.Text.Length;
            if (_cardNumberInput.Text.EndsWith(" ") && textChangedEventArgs.AfterCount < textChangedEventArgs.BeforeCount && selectedTextPosition == _cardNumberInput.Text.Length)
            {
                _cardNumberInput.Text = formatted.TrimEnd(' ');
                selectedTextPosition = _cardNumberInput.Text.Length;
            }
            _cardNumberInput.SetSelection(selectedTextPosition);
            _cardNumberInput.TextChanged += CardNumberInputOnTextChanged;
        }

        private void ActualityPeriodInputOnTextChanged(object sender, TextChangedEventArgs textChangedEventArgs)
        {
            _actualityPeriodInput.TextChanged -= ActualityPeriodInputOnTextChanged;

            // Slashes are stripped and re-added so the result does not depend on where the user
            // typed or deleted one.
            string s = _actualityPeriodInput.Text.Replace("/", "");
            // A slash is appended after the second digit only while the text grows, so backspacing
            // over "12/" leaves "12" instead of restoring the slash. Longer input gets the slash
            // inserted: "1234" becomes "12/34".
            if (s.Length == 2 && textChangedEventArgs.AfterCount > textChangedEventArgs.BeforeCount)
                s += "/";
            else if (s.Length > 2)
                s = s.Insert(2, "/");
            _actualityPeriodInput.Text = s;
            // The cursor always goes to the end, so an edit in the middle moves it there.
            _actualityPeriodInput.SetSelection(s.Length);

            _actualityPeriodInput.TextChanged += ActualityPeriodInputOnTextChanged;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Home is the action bar's up arrow enabled in OnCreate; it closes this activity.
            switch (item.ItemId)
            {
                case Android.Resource.Id.Home:
                    Finish();
                    return true;
            }
            return base.OnOptionsItemSelected(item);
        }
    }
}
