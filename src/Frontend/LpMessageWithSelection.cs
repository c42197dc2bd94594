using Android.Support.V7.App;
using BackendLibrary.Backend.Utils.Messages;
using Frontend.Activities;

namespace Frontend
{
    /// <summary>
    /// A message with a list of answers: a tap on one chooses it; the positive button chooses the first.
    /// </summary>
    public class LpMessageWithSelection : LpMessage, IMessageSelectAnswer
    {
        private string _answer;

        public LpMessageWithSelection(Message message) : base(message)
        {
        }

        public string GetSelectorAnswer()
        {
            return _answer;
        }

        protected override void Build(AlertDialog.Builder builder, BaseActivity activity)
        {
            var answers = ((ApplicationMessage)Message).Answers.ToArray();
            _answer = answers[0];
            builder.SetTitle(Message.Text).SetMessage(null).SetItems(answers, (sender, args) =>
            {
                _answer = answers[args.Which];
                Answer(activity, true);
            });
        }
    }
}
