// Stand-in for the phone's screen as its user sees and touches it: what the current activity, its action bar and the
// dialogs show, as text (views by their id names from the app's Resource class), and the views a command names.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Support.Design.Widget;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AlertDialog = Android.Support.V7.App.AlertDialog;
using AppCompatActivity = Android.Support.V7.App.AppCompatActivity;

namespace Device
{
    internal sealed class Screen
    {
        private static readonly DialogButtonType[] Buttons = { DialogButtonType.Positive, DialogButtonType.Negative, DialogButtonType.Neutral };
        private readonly Dictionary<int, string> names = new Dictionary<int, string>();
        private readonly HashSet<Notification> notificationsSeen = new HashSet<Notification>();
        private int toastsSeen;
        private int intentsSeen;

        /// <summary>The home screen is showing (Home was pressed): the app is in the background.</summary>
        internal bool Home;

        /// <summary>Ids are shown by their names, other resources (the placeholder art) as "@kind/name".</summary>
        internal Screen(Type resource)
        {
            foreach (var kind in resource.GetNestedTypes())
            {
                foreach (var field in kind.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.IsLiteral && f.FieldType == typeof(int)))
                {
                    names[(int)field.GetRawConstantValue()] = kind.Name == "Id" ? field.Name : "@" + kind.Name.ToLowerInvariant() + "/" + field.Name;
                }
            }
        }

        /// <summary>The screen as text, with the toasts, the other apps started and the notifications that came since it was last shown.</summary>
        internal string Render()
        {
            return ActivityThread.RunOnMainSync(() =>
            {
                var text = new StringBuilder();
                var activity = Home ? null : ActivityThread.CurrentActivity;
                var bar = (activity as AppCompatActivity)?.SupportActionBar;
                text.AppendLine(Home ? "(the home screen: the app is in the background)" : activity == null ? "(the app is not on the screen)"
                    : activity.GetType().Name + (bar != null && bar.IsShowing && !string.IsNullOrEmpty(bar.Title) ? "  \"" + bar.Title + "\"" : ""));
                foreach (var view in activity == null ? new View[0] : ActivityThread.ActionViews(activity).Append(activity.FindViewById(Android.Resource.Id.Content)))
                {
                    Tree(view, "  ", "", text);
                }
                foreach (var dialog in ActivityThread.Dialogs.OfType<AlertDialog>().Where(d => !Home))
                {
                    text.AppendLine("dialog" + (!string.IsNullOrEmpty(dialog.Title) ? "  \"" + dialog.Title + "\"" : ""));
                    if (!string.IsNullOrEmpty(dialog.Message))
                    {
                        text.AppendLine("  \"" + dialog.Message + "\"");
                    }
                    Tree(dialog.CustomView, "  ", "", text);
                    for (var i = 0; i < (dialog.Items?.Length ?? 0); i++)
                    {
                        text.AppendLine("  " + (i + 1) + ". \"" + dialog.Items[i] + "\"");
                    }
                    foreach (var which in Buttons.Where(b => dialog.GetButton((int)b)?.Visibility == ViewStates.Visible))
                    {
                        text.AppendLine("  [" + which.ToString().ToLowerInvariant() + "] \"" + dialog.GetButton((int)which).Text + "\"");
                    }
                }
                foreach (var toast in ActivityThread.Toasts.Skip(toastsSeen))
                {
                    text.AppendLine("toast  \"" + toast + "\"");
                }
                foreach (var intent in ActivityThread.ExternalIntents.Skip(intentsSeen))
                {
                    text.AppendLine("other app  " + intent.Action + "  " + intent.Data + ((intent.Extras?.GetString(Intent.ExtraText) ?? intent.Extras?.GetString("sms_body")) is string extra ? "  \"" + extra + "\"" : ""));
                }
                foreach (var notification in ActivityThread.Notifications.Where(n => !notificationsSeen.Contains(n)))
                {
                    text.AppendLine("notification  \"" + notification.Title + "\"  \"" + notification.Text + "\"");
                }
                return text.ToString();
            });
        }

        internal string Show()
        {
            var text = Render();
            toastsSeen = ActivityThread.Toasts.Count;
            intentsSeen = ActivityThread.ExternalIntents.Count;
            notificationsSeen.UnionWith(ActivityThread.Notifications);
            return text;
        }

        /// <summary>Each visible view that has an id, indented under its parent; the rows of a list are numbered.</summary>
        private void Tree(View view, string indent, string row, StringBuilder text)
        {
            if (view == null || view.Visibility != ViewStates.Visible)
            {
                return;
            }
            if (names.TryGetValue(view.Id, out var name))
            {
                text.AppendLine(indent + row + name + "  " + view.GetType().Name + Describe(view));
                indent += "  ";
            }
            else if (row != "")
            {
                text.AppendLine(indent + (view is ViewGroup ? row.TrimEnd() : row + view.GetType().Name + Describe(view)));
                indent += "  ";
            }
            var list = view is AdapterView || view is RecyclerView || view is WebView;
            for (var i = 0; view is ViewGroup group && i < group.ChildCount; i++)
            {
                Tree(group.GetChildAt(i), indent, list ? i + 1 + ". " : "", text);
            }
        }

        private string Describe(View view)
        {
            var state = view.Enabled ? "" : "  (disabled)";
            switch (view)
            {
                case CompoundButton button:
                    return "  [" + (button.Checked ? "x" : " ") + "] \"" + button.Text + "\"" + state;
                case TextView textView:
                    return "  \"" + textView.Text + "\"" + (textView is EditText && textView.Hint != null ? "  hint \"" + textView.Hint + "\"" : "") + state;
                case ImageView image:
                    var bitmap = (image.Drawable as BitmapDrawable)?.Bitmap;
                    return (bitmap == null ? "  (no image)" : bitmap.ResourceId != 0 ? "  " + names.GetValueOrDefault(bitmap.ResourceId)
                        : "  [image " + bitmap.Width + "x" + bitmap.Height + "]") + state;
                case TextInputLayout layout:
                    return (layout.Hint != null ? "  hint \"" + layout.Hint + "\"" : "") + (layout.Error != null ? "  error \"" + layout.Error + "\"" : "");
                case ProgressBar progressBar:
                    return "  " + progressBar.Progress + "%";
                default:
                    return state;
            }
        }

        private static IEnumerable<View> Visible(View view)
        {
            if (view == null || view.Visibility != ViewStates.Visible)
            {
                return new View[0];
            }
            var children = Enumerable.Range(0, (view as ViewGroup)?.ChildCount ?? 0).SelectMany(i => Visible(((ViewGroup)view).GetChildAt(i)));
            return children.Prepend(view);
        }

        /// <summary>The views the user can touch: the top dialog's, else the activity's (with its action bar items).</summary>
        private IEnumerable<View> Touchable()
        {
            var dialog = Home ? null : ActivityThread.Dialogs.LastOrDefault() as AlertDialog;
            var activity = Home ? null : ActivityThread.CurrentActivity;
            var roots = dialog != null ? Buttons.Select(b => (View)dialog.GetButton((int)b)).Prepend(dialog.CustomView)
                : activity == null ? new View[0] : ActivityThread.ActionViews(activity).Append(activity.FindViewById(Android.Resource.Id.Content));
            return roots.SelectMany(Visible);
        }

        /// <summary>The view with that id name, or (quoted, or no such id) the one that shows that text, or a field with that hint.</summary>
        internal View Find(string target, bool byText)
        {
            var id = names.FirstOrDefault(n => n.Value == target).Key;
            return ActivityThread.RunOnMainSync(() => Touchable().FirstOrDefault(v => !byText && id != 0 ? v.Id == id
                : v is TextView text && (text.Text == target || text is EditText && text.Hint == target)))
                ?? throw new ArgumentException("nothing on the screen is " + target);
        }

        /// <summary>A tap goes to the view, or to the first of its parents that takes clicks (as a touch on a row does).</summary>
        internal void Tap(View view)
        {
            ActivityThread.RunOnMainSync(() =>
            {
                for (var v = view; !v.PerformClick(); v = v.Parent as View ?? throw new InvalidOperationException("nothing there takes a tap"))
                {
                }
            });
        }

        internal void Type(View view, string text)
        {
            ActivityThread.RunOnMainSync(() => ((EditText)view).Text = text);
        }

        /// <summary>A tap on row n (from 1) of the list: on the row, or on the first thing in it that takes clicks.</summary>
        internal void Item(View list, int n)
        {
            var row = ActivityThread.RunOnMainSync(() => ((ViewGroup)list).GetChildAt(n - 1)) ?? throw new ArgumentException("the list has no row " + n);
            Tap(ActivityThread.RunOnMainSync(() => Visible(row).FirstOrDefault(v => v.Clickable) ?? row));
        }

        /// <summary>The top dialog's button (by text or as positive/negative/neutral), or its item n (from 1) or by text.</summary>
        internal void Answer(string answer)
        {
            var dialog = ActivityThread.Dialogs.LastOrDefault() as AlertDialog ?? throw new InvalidOperationException("no dialog is showing");
            ActivityThread.RunOnMainSync(() =>
            {
                var item = int.TryParse(answer, out var n) ? n - 1 : Array.IndexOf(dialog.Items ?? new string[0], answer);
                var which = Buttons.FirstOrDefault(b => dialog.GetButton((int)b) is Button button && button.Visibility == ViewStates.Visible
                    && (button.Text == answer || b.ToString().Equals(answer, StringComparison.OrdinalIgnoreCase)));
                var button = which == 0 ? null : dialog.GetButton((int)which);
                if (button != null)
                {
                    button.PerformClick();
                }
                else if (item >= 0 && item < (dialog.Items?.Length ?? 0))
                {
                    dialog.PerformItemClick(item);
                }
                else
                {
                    throw new ArgumentException("the dialog has no answer " + answer);
                }
            });
        }
    }
}
