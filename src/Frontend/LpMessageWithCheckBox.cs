using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using BackendLibrary.Backend.Utils.Messages;
using Frontend.Activities;

namespace Frontend
{
    /// <summary>
    /// A message with a check box; the message's watermark text is the check box's text.
    /// </summary>
    public class LpMessageWithCheckBox : LpMessage, IMessageWithCheckBox
    {
        private CheckBox _checkBox;

        public LpMessageWithCheckBox(Message message) : base(message)
        {
        }

        public bool GetCheckBoxState()
        {
            return _checkBox.Checked;
        }

        protected override void Build(AlertDialog.Builder builder, BaseActivity activity)
        {
            _checkBox = (CheckBox)LayoutInflater.From(activity).Inflate(Resource.Layout.message_check_box, null, false);
            _checkBox.Text = Message.WatermarkText;
            builder.SetView(_checkBox);
        }
    }
}
