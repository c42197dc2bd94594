// Stand-in for the Android platform (Android Support libraries v4, v7 AppCompat, v7 RecyclerView, Design):
// fragments, view pager, notifications builder, task stack, AppCompat activity/action bar/alert dialog,
// RecyclerView (binds every item), TextInputLayout. Draws nothing.
// (The usings sit inside each namespace: `View` must mean Android.Views.View, not the namespace Android.Support.V4.View.)

namespace Android.Support.V4.App
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using Android.App;
    using Android.Content;
    using Android.Graphics;
    using Android.OS;
    using Android.Support.V4.View;
    using Android.Views;

    public class Fragment : Java.Lang.Object
    {
        public FragmentActivity Activity { get; internal set; }

        public Context Context
        {
            get { return Activity; }
        }

        public Bundle Arguments { get; set; }

        public View View { get; internal set; }

        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) { return null; }
        public virtual void OnViewCreated(View view, Bundle savedInstanceState) { }
        public virtual void OnResume() { }
    }

    public class FragmentActivity : Activity
    {
        private FragmentManager fragmentManager;

        public FragmentManager SupportFragmentManager
        {
            get { return fragmentManager ??= new FragmentManager(this); }
        }
    }

    /// <summary>Adding a fragment runs OnCreate, OnCreateView (the view goes into the container), OnViewCreated, and OnResume while the activity is resumed.</summary>
    public class FragmentManager : Java.Lang.Object
    {
        private readonly FragmentActivity activity;
        private readonly List<Fragment> fragments = new List<Fragment>();

        internal FragmentManager(FragmentActivity activity)
        {
            this.activity = activity;
        }

        public FragmentTransaction BeginTransaction()
        {
            return new FragmentTransaction(this);
        }

        internal ViewGroup Container(int id)
        {
            return activity.FindViewById(id) as ViewGroup
                ?? throw new Java.Lang.RuntimeException("IllegalArgumentException: No view found for id 0x" + id.ToString("x") + " for fragment");
        }

        /// <summary>
        /// savedInstanceState is always null, and there is no OnAttach, OnStart or
        /// OnActivityCreated as in the support library.
        /// </summary>
        internal void Add(Fragment fragment, ViewGroup container)
        {
            fragment.Activity = activity;
            fragments.Add(fragment);
            fragment.OnCreate(null);
            var view = fragment.OnCreateView(LayoutInflater.From(activity), container, null);
            fragment.View = view;
            if (view != null)
            {
                if (view.Parent == null)
                {
                    container.AddView(view);
                }
                fragment.OnViewCreated(view, null);
            }
            if (activity.Resumed)
            {
                fragment.OnResume();
            }
        }

        /// <summary>
        /// Removing calls none of OnPause, OnDestroyView or OnDestroy, and it leaves Activity and
        /// View set on the fragment.
        /// </summary>
        internal void Remove(Fragment fragment)
        {
            fragments.Remove(fragment);
            fragment.View?.ParentGroup?.RemoveView(fragment.View);
        }

        internal void RemoveIn(ViewGroup container)
        {
            // Only fragments whose view is a direct child of the container are removed, so one
            // without a view stays. Android's Replace removes every fragment added to that
            // container id.
            fragments.FindAll(f => f.View?.ParentGroup == container).ForEach(Remove);
        }

        internal void Resume()
        {
            foreach (var fragment in fragments.ToArray())
            {
                fragment.OnResume();
            }
        }
    }

    /// <summary>Committing runs the operations on the UI thread (at once when already on it).</summary>
    public class FragmentTransaction : Java.Lang.Object
    {
        private readonly FragmentManager manager;
        private readonly List<Action> operations = new List<Action>();

        internal FragmentTransaction(FragmentManager manager)
        {
            this.manager = manager;
        }

        public FragmentTransaction Add(int containerViewId, Fragment fragment)
        {
            operations.Add(() => manager.Add(fragment, manager.Container(containerViewId)));
            return this;
        }

        public FragmentTransaction Replace(int containerViewId, Fragment fragment)
        {
            operations.Add(() =>
            {
                manager.RemoveIn(manager.Container(containerViewId));
                manager.Add(fragment, manager.Container(containerViewId));
            });
            return this;
        }

        /// <summary>
        /// Android posts every commit to run later on the main thread and returns a negative id
        /// when nothing went on the back stack. Here no back stack exists.
        /// </summary>
        public int Commit()
        {
            ActivityThread.RunOnUi(() => operations.ForEach(operation => operation()));
            return 0;
        }

        public int CommitAllowingStateLoss()
        {
            return Commit();
        }
    }

    /// <summary>Every page's fragment is created and its view added to the pager.</summary>
    public abstract class FragmentStatePagerAdapter : PagerAdapter
    {
        private readonly FragmentManager manager;
        private readonly List<Fragment> pages = new List<Fragment>();

        public FragmentStatePagerAdapter(FragmentManager fm)
        {
            manager = fm;
        }

        public abstract Fragment GetItem(int position);

        /// <summary>
        /// Every page is built and kept up front. The support library creates only the current page
        /// and its neighbours, saving the state of the rest and destroying them.
        /// </summary>
        internal override void Populate(ViewPager pager)
        {
            pages.ForEach(manager.Remove);
            pages.Clear();
            for (int i = 0; i < Count; i++)
            {
                pages.Add(GetItem(i));
                manager.Add(pages[i], pager);
            }
        }
    }

    public class NotificationCompat : Java.Lang.Object
    {
        public class Builder : Java.Lang.Object
        {
            private string title;
            private string text;
            private PendingIntent contentIntent;

            public Builder(Context context)
            {
            }

            /// <summary>
            /// Only the title, text and content intent reach the Notification; auto-cancel, style,
            /// icons and color are dropped.
            /// </summary>
            public Builder SetContentTitle(string title) { this.title = title; return this; }
            public Builder SetContentText(string text) { this.text = text; return this; }
            public Builder SetContentIntent(PendingIntent intent) { contentIntent = intent; return this; }
            public Builder SetAutoCancel(bool autoCancel) { return this; }
            public Builder SetStyle(Style style) { return this; }
            public Builder SetLargeIcon(Bitmap icon) { return this; }
            public Builder SetSmallIcon(int icon) { return this; }
            public Builder SetColor(int argb) { return this; }

            public Notification Build()
            {
                return new Notification { Title = title, Text = text, ContentIntent = contentIntent };
            }
        }

        public abstract class Style : Java.Lang.Object
        {
        }

        public class BigTextStyle : Style
        {
            public BigTextStyle BigText(string cs)
            {
                return this;
            }
        }
    }

    /// <summary>Collects the intents of a task stack (parents from [Activity(ParentActivity = ...)]).</summary>
    public sealed class TaskStackBuilder : Java.Lang.Object
    {
        private readonly Context context;
        private readonly List<Intent> intents = new List<Intent>();

        private TaskStackBuilder(Context context)
        {
            this.context = context;
        }

        public static TaskStackBuilder Create(Context context)
        {
            return new TaskStackBuilder(context);
        }

        public TaskStackBuilder AddParentStack(Java.Lang.Class sourceActivityClass)
        {
            var at = intents.Count;
            for (var parent = Parent(sourceActivityClass.Type); parent != null; parent = Parent(parent))
            {
                intents.Insert(at, new Intent(context, parent));
            }
            return this;
        }

        private static Type Parent(Type activity)
        {
            return activity.GetCustomAttribute<ActivityAttribute>(false)?.ParentActivity;
        }

        public TaskStackBuilder AddNextIntent(Intent nextIntent)
        {
            intents.Add(nextIntent);
            return this;
        }

        /// <summary>
        /// requestCode and flags are ignored here; on Android they pick or update an existing
        /// PendingIntent.
        /// </summary>
        public PendingIntent GetPendingIntent(int requestCode, int flags)
        {
            return new PendingIntent(intents.ToArray());
        }
    }
}

namespace Android.Support.V4.View
{
    using System;
    using System.Collections.Generic;
    using Android.App;
    using Android.Content;
    using Android.Util;
    using Android.Views;

    public abstract class PagerAdapter : Java.Lang.Object
    {
        internal ViewPager Pager;

        public abstract int Count { get; }

        public virtual void NotifyDataSetChanged()
        {
            Pager?.Populate();
        }

        internal virtual void Populate(ViewPager pager)
        {
        }
    }

    /// <summary>Holds every page as a child; CurrentItem is only a number (clamped to the pages), listeners hear OnPageSelected.</summary>
    public class ViewPager : ViewGroup
    {
        private readonly List<IOnPageChangeListener> listeners = new List<IOnPageChangeListener>();
        private PagerAdapter adapter;
        private int currentItem;

        public ViewPager(Context context) : base(context) { }
        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public PagerAdapter Adapter
        {
            get
            {
                return adapter;
            }
            set
            {
                if (adapter != null)
                {
                    adapter.Pager = null;
                }
                adapter = value;
                if (adapter != null)
                {
                    adapter.Pager = this;
                }
                currentItem = 0;
                Populate();
            }
        }

        /// <summary>
        /// OnPageScrolled and OnPageScrollStateChanged are never called, and changing the number
        /// brings no other page into view.
        /// </summary>
        public int CurrentItem
        {
            get
            {
                return currentItem;
            }
            set
            {
                var item = adapter == null ? 0 : Math.Max(0, Math.Min(value, adapter.Count - 1));
                if (item != currentItem)
                {
                    currentItem = item;
                    listeners.ForEach(listener => listener.OnPageSelected(item));
                }
            }
        }

        public void AddOnPageChangeListener(IOnPageChangeListener listener)
        {
            listeners.Add(listener);
        }

        internal void Populate()
        {
            ActivityThread.RunOnUi(() =>
            {
                RemoveAllViews();
                adapter?.Populate(this);
            });
        }

        public interface IOnPageChangeListener
        {
            void OnPageScrollStateChanged(int state);
            void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels);
            void OnPageSelected(int position);
        }
    }
}

namespace Android.Support.V7.App
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using Android.App;
    using Android.Content;
    using Android.Support.V4.App;
    using Android.Views;
    using Android.Widget;

    public class ActionBar : Java.Lang.Object
    {
        internal ActionBar()
        {
        }

        public string Title { get; set; }

        public bool IsShowing { get; private set; } = true;

        /// <summary>Stand-in only: what SetDisplayHomeAsUpEnabled was given.</summary>
        public bool DisplayHomeAsUpEnabled { get; private set; }

        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp)
        {
            DisplayHomeAsUpEnabled = showHomeAsUp;
        }

        public void Hide()
        {
            IsShowing = false;
        }
    }

    public class AppCompatActivity : FragmentActivity
    {
        private ActionBar actionBar;

        /// <summary>Always there; its title starts as the activity's Label.</summary>
        public ActionBar SupportActionBar
        {
            // This is never null here, even under a NoActionBar theme, where Android returns null.
            get { return actionBar ??= new ActionBar { Title = GetType().GetCustomAttribute<ActivityAttribute>(false)?.Label }; }
        }
    }

    public class AlertDialog : Dialog
    {
        private readonly Dictionary<int, Button> buttons = new Dictionary<int, Button>();
        private EventHandler<DialogClickEventArgs> onItemClick;

        private AlertDialog(Context context) : base(context)
        {
        }

        // Stand-in only: what the builder was given (Title, Message, Items, CustomView) and a tap on a list item.
        public string Title { get; private set; }
        public string Message { get; private set; }
        public string[] Items { get; private set; }
        public View CustomView { get; private set; }

        public void PerformItemClick(int position)
        {
            onItemClick?.Invoke(this, new DialogClickEventArgs(position));
            Dismiss();
        }

        /// <summary>The button set for DialogButtonType Positive/Negative/Neutral (null if none; gone if its text is empty, as on Android): a tap runs its handler and dismisses the dialog.</summary>
        public Button GetButton(int whichButton)
        {
            return buttons.TryGetValue(whichButton, out var button) ? button : null;
        }

        public class Builder : Java.Lang.Object
        {
            private readonly Context context;
            private readonly List<Tuple<int, string, EventHandler<DialogClickEventArgs>>> buttons = new List<Tuple<int, string, EventHandler<DialogClickEventArgs>>>();
            private string title;
            private string message;
            private View view;
            private bool cancelable = true;
            private string[] items;
            private EventHandler<DialogClickEventArgs> onItemClick;

            public Builder(Context context)
            {
                this.context = context;
            }

            public Builder SetTitle(string title) { this.title = title; return this; }
            public Builder SetMessage(string message) { this.message = message; return this; }
            public Builder SetView(View view) { this.view = view; return this; }
            public Builder SetCancelable(bool cancelable) { this.cancelable = cancelable; return this; }
            public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler) { this.items = items; onItemClick = handler; return this; }
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { return Button(DialogButtonType.Positive, text, handler); }
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { return Button(DialogButtonType.Negative, text, handler); }
            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) { return Button(DialogButtonType.Neutral, text, handler); }

            private Builder Button(DialogButtonType which, string text, EventHandler<DialogClickEventArgs> handler)
            {
                buttons.RemoveAll(b => b.Item1 == (int)which);
                buttons.Add(Tuple.Create((int)which, text, handler));
                return this;
            }

            public AlertDialog Create()
            {
                var dialog = new AlertDialog(context) { Title = title, Message = message, CustomView = view, Items = items, onItemClick = onItemClick };
                dialog.SetCancelable(cancelable);
                foreach (var b in buttons)
                {
                    var button = new Button(context) { Text = b.Item2, Visibility = string.IsNullOrEmpty(b.Item2) ? ViewStates.Gone : ViewStates.Visible };
                    button.Click += (sender, args) =>
                    {
                        b.Item3?.Invoke(dialog, new DialogClickEventArgs(b.Item1));
                        dialog.Dismiss();
                    };
                    dialog.buttons[b.Item1] = button;
                }
                return dialog;
            }

            public AlertDialog Show()
            {
                var dialog = Create();
                dialog.Show();
                return dialog;
            }
        }
    }
}

namespace Android.Support.V7.Widget
{
    using System.Collections.Generic;
    using Android.App;
    using Android.Content;
    using Android.Graphics;
    using Android.Util;
    using Android.Views;

    /// <summary>Binds every item of its adapter (create + bind a holder per position; the item views become its children).</summary>
    public class RecyclerView : ViewGroup
    {
        private readonly List<ItemDecoration> decorations = new List<ItemDecoration>();
        private Adapter adapter;

        public RecyclerView(Context context) : base(context) { }
        public RecyclerView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public bool HasFixedSize { get; set; }

        /// <summary>
        /// The layout manager is ignored; every item becomes a direct child whatever its kind.
        /// </summary>
        public void SetLayoutManager(LayoutManager layout)
        {
        }

        public void AddItemDecoration(ItemDecoration decor)
        {
            decorations.Add(decor);
        }

        public void SetAdapter(Adapter adapter)
        {
            this.adapter?.Views.Remove(this);
            this.adapter = adapter;
            adapter?.Views.Add(this);
            Bind();
        }

        internal void Bind()
        {
            ActivityThread.RunOnUi(() =>
            {
                RemoveAllViews();
                // All items are bound on each call, with a fresh holder per position. RecyclerView
                // binds only the items on screen and recycles holders.
                for (int position = 0; adapter != null && position < adapter.ItemCount; position++)
                {
                    var holder = adapter.OnCreateViewHolder(this, adapter.GetItemViewType(position));
                    holder.AdapterPosition = holder.LayoutPosition = position;
                    adapter.OnBindViewHolder(holder, position);
                    AddView(holder.ItemView);
                    // The offsets go into a throwaway Rect, so decorations leave the children as
                    // they are.
                    decorations.ForEach(d => d.GetItemOffsets(new Rect(), holder.ItemView, this, new State()));
                }
            });
        }

        public abstract class Adapter : Java.Lang.Object
        {
            internal readonly List<RecyclerView> Views = new List<RecyclerView>();

            public abstract int ItemCount { get; }

            public bool HasStableIds { get; set; }

            public virtual int GetItemViewType(int position) { return 0; }

            public virtual long GetItemId(int position) { return -1; }

            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);

            public abstract void OnBindViewHolder(ViewHolder holder, int position);

            /// <summary>Re-binds every item in every RecyclerView showing this adapter.</summary>
            public void NotifyDataSetChanged()
            {
                foreach (var view in Views.ToArray())
                {
                    view.Bind();
                }
            }

            /// <summary>
            /// This rebinds every item, not just the one at position.
            /// </summary>
            public void NotifyItemChanged(int position)
            {
                NotifyDataSetChanged();
            }
        }

        public abstract class ViewHolder : Java.Lang.Object
        {
            public ViewHolder(View itemView)
            {
                ItemView = itemView;
            }

            public View ItemView { get; }

            public int AdapterPosition { get; internal set; } = -1;

            public int LayoutPosition { get; internal set; } = -1;
        }

        public abstract class LayoutManager : Java.Lang.Object
        {
        }

        public abstract class ItemDecoration : Java.Lang.Object
        {
            public virtual void GetItemOffsets(Rect outRect, View view, RecyclerView parent, State state)
            {
            }
        }

        public class State : Java.Lang.Object
        {
        }
    }

    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public LinearLayoutManager(Context context)
        {
        }
    }

    public class GridLayoutManager : LinearLayoutManager
    {
        public GridLayoutManager(Context context, int spanCount) : base(context)
        {
        }

        /// <summary>
        /// The span count and span size lookup are dropped, so the grid behaves as the linear
        /// manager.
        /// </summary>
        public void SetSpanSizeLookup(SpanSizeLookup spanSizeLookup)
        {
        }

        public abstract class SpanSizeLookup : Java.Lang.Object
        {
            public abstract int GetSpanSize(int position);
        }
    }

    public class Toolbar : ViewGroup
    {
        public Toolbar(Context context) : base(context) { }
        public Toolbar(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}

namespace Android.Support.Design.Widget
{
    using Android.Content;
    using Android.Util;
    using Android.Widget;

    public class TextInputLayout : LinearLayout
    {
        public TextInputLayout(Context context) : base(context) { }
        public TextInputLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public string Error { get; private set; }

        public bool ErrorEnabled { get; private set; }

        public string Hint { get; private set; }

        /// <summary>
        /// Setting an error leaves ErrorEnabled as it was. The Design library's SetError turns
        /// error display on for a non-empty message.
        /// </summary>
        public void SetError(string error) { Error = error; }

        public void SetErrorEnabled(bool enabled) { ErrorEnabled = enabled; }

        public void SetHint(string hint) { Hint = hint; }
    }
}
