/*
 * Counts down on a background task and posts each tick and the finish to the UI thread of the
 * activity in LpFrontend.Context, which is read once at Start. The time left is recomputed from
 * the UTC finish time on each pass, so slow passes do not add up.
 */
using System;
using Android.App;

namespace Frontend.Helpers
{
    /// <summary>
    /// Counts down on the UI thread: onTick with the milliseconds left, at once and then every interval, and onFinish at the end.
    /// </summary>
    public class AndroidCountDownTimer
    {
        private readonly int _millisInFuture;
        private readonly int _countDownInterval;
        private readonly Action _onFinish;
        private readonly Action<int> _onTick;

        public AndroidCountDownTimer(int millisInFuture, int countDownInterval, Action onFinish, Action<int> onTick)
        {
            _millisInFuture = millisInFuture;
            _countDownInterval = countDownInterval;
            _onFinish = onFinish;
            _onTick = onTick;
        }

        public void Start()
        {
            var activity = (Activity)LpFrontend.Context;
            var finishTime = DateTime.UtcNow.AddMilliseconds(_millisInFuture);
            System.Threading.Tasks.Task.Run(async () =>
            {
                // Example: 1000 ms with interval 300 ticks at about 1000, 700, 400 and 100, then
                // waits 100 and finishes. A value of zero or less finishes without any tick.
                for (var remained = _millisInFuture; remained > 0; remained = (int)(finishTime - DateTime.UtcNow).TotalMilliseconds)
                {
                    // The for variable is shared across passes, so each posted tick gets its own
                    // copy.
                    var millisUntilFinished = remained;
                    activity.RunOnUiThread(() => _onTick(millisUntilFinished));
                    await System.Threading.Tasks.Task.Delay(Math.Min(_countDownInterval, remained));
                }
                activity.RunOnUiThread(_onFinish);
            });
        }
    }
}
