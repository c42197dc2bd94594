/*
 * Shows a message as an inflated view holding one text field, whose hint is the watermark text.
 * Subclasses swap the layout through Layout and add their own views in BuildView. The field is
 * found by the same id in every layout.
 */
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using BackendLibrary.Backend.Utils.Messages;
using Frontend.Activities;

namespace Frontend
{
    /// <summary>
    /// A message with a text field; the message's watermark text is the field's hint.
    /// </summary>
    public class LpMessageWithTextField : LpMessage, IMessageWithTextField
    {
        private EditText _textField;

        public LpMessageWithTextField(Message message) : base(message)
        {
        }

        protected virtual int Layout => Resource.Layout.message_text_field;

        /// <summary>
        /// Read at call time, so it gives whatever the client has typed by then.
        /// </summary>
        public string GetTextFieldAnswer()
        {
            return _textField.Text;
        }

        protected override void Build(AlertDialog.Builder builder, BaseActivity activity)
        {
            var view = LayoutInflater.From(activity).Inflate(Layout, null, false);
            _textField = view.FindViewById<EditText>(Resource.Id.message_text_field);
            _textField.Hint = Message.WatermarkText;
            // Runs after the field is set up and before the view goes into the builder, so
            // subclasses can still change it.
            BuildView(view);
            builder.SetView(view);
        }

        protected virtual void BuildView(View view)
        {
        }
    }
}
