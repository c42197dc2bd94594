using Android.Support.V7.App;
using BackendLibrary;
using BackendLibrary.Backend.Utils.Messages;
using Frontend.Activities;

namespace Frontend
{
    /// <summary>
    /// A message of the message centre as a dialog on the screen the user sees: a button answers it and ends its showing.
    /// A points message shows its points as the title.
    /// </summary>
    public class LpMessage : IPlainMessage, IMessageWithPoints
    {
        protected readonly Message Message;
        protected AlertDialog Dialog;

        public LpMessage(Message message)
        {
            Message = message;
        }

        public void ShowMessage()
        {
            // The activity is taken once, outside the posted action, so the dialog, its flag and
            // its answer all belong to the screen that was current when the message was shown.
            var activity = BaseActivity.Current;
            activity.RunOnUiThread(() =>
            {
                ShowDialog(activity);
                // Set only after the dialog is built. It stays true until a button reaches Answer.
                activity.PreventQuittingOnMinimizeDialogIsShowingNow = true;
                LpBackend.Instance.OnMessageStartShowing(Message.Id);
            });
        }

        protected void ShowDialog(BaseActivity activity)
        {
            // A message that is not a ServerMessage gets a null title, so its dialog shows no
            // title.
            var builder = new AlertDialog.Builder(activity).SetTitle((Message as ServerMessage)?.PointsString).SetMessage(Message.Text)
                .SetCancelable(false);
            if (Message.PositiveButtonText != null)
            {
                builder.SetPositiveButton(Message.PositiveButtonText, (sender, args) => Answer(activity, true));
            }
            if (Message.NegativeButtonText != null)
            {
                builder.SetNegativeButton(Message.NegativeButtonText, (sender, args) => Answer(activity, false));
            }
            // This runs after the buttons are set and before Show, so whatever a subclass adds
            // appears with them.
            Build(builder, activity);
            Dialog = builder.Show();
        }

        /// <summary>
        /// What the dialog shows besides the text and the buttons.
        /// </summary>
        protected virtual void Build(AlertDialog.Builder builder, BaseActivity activity)
        {
        }

        protected void Answer(BaseActivity activity, bool positive)
        {
            activity.PreventQuittingOnMinimizeDialogIsShowingNow = false;
            if (positive)
            {
                Message.OkButtonClicked();
            }
            else
            {
                Message.CancelButtonClicked();
            }
        }
    }
}
