// Stand-in for the Android platform (Mono.Android): Android.Views (views, view groups, menus, window) and
// Android.Views.Animations. Views keep their state; nothing is measured or drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Util;

namespace Android.Views
{
    public abstract class ContextThemeWrapper : ContextWrapper
    {
    }

    public interface IViewParent
    {
        IViewParent Parent { get; }
    }

    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8,
    }

    public class View : Java.Lang.Object
    {
        internal ViewGroup ParentGroup;
        internal ViewGroup.LayoutParams Params;
        private readonly Dictionary<int, Java.Lang.Object> tags = new Dictionary<int, Java.Lang.Object>();
        private IOnClickListener onClickListener;
        private EventHandler click;

        public View(Context context)
        {
            Context = context;
        }

        public View(Context context, IAttributeSet attrs) : this(context)
        {
        }

        public Context Context { get; }

        /// <summary>-1 (NO_ID) until set.</summary>
        public int Id { get; set; } = -1;

        public ViewStates Visibility { get; set; }

        public bool Enabled { get; set; } = true;

        /// <summary>Set by adding a click handler; a tap (PerformClick) needs it and Enabled.</summary>
        public bool Clickable { get; set; }

        public float Rotation { get; set; }

        public TouchDelegate TouchDelegate { get; set; }

        public IViewParent Parent
        {
            get { return ParentGroup; }
        }

        public ViewGroup.LayoutParams LayoutParameters
        {
            get { return Params ??= new ViewGroup.MarginLayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent); }
            set { Params = value; }
        }

        public event EventHandler Click
        {
            add
            {
                Clickable = true;
                click += value;
            }
            remove
            {
                click -= value;
            }
        }

        public void SetOnClickListener(IOnClickListener l)
        {
            Clickable = true;
            onClickListener = l;
        }

        /// <summary>A tap: runs the click listener and the Click handlers, if the view is enabled and clickable.</summary>
        public virtual bool PerformClick()
        {
            // Unlike Android, whose PerformClick runs the listener whatever Enabled and Clickable
            // are and returns whether a listener ran, this stub does nothing and returns false
            // unless both are true, and it returns true even when no listener or handler is set.
            if (!Enabled || !Clickable)
            {
                return false;
            }
            onClickListener?.OnClick(this);
            click?.Invoke(this, EventArgs.Empty);
            return true;
        }

        public bool Post(Action action)
        {
            ActivityThread.Post(action);
            return true;
        }

        public bool RequestFocus()
        {
            // Always true here, while Android returns false when the view cannot take focus.
            return true;
        }

        /// <summary>
        /// Empty body: the resource is ignored, where Android sets it as the view's background.
        /// </summary>
        public void SetBackgroundResource(int resid)
        {
        }

        /// <summary>Nothing is laid out: the hit rectangle is empty.</summary>
        public void GetHitRect(Rect outRect)
        {
            outRect.Set(0, 0, 0, 0);
        }

        public void SetTag(int key, Java.Lang.Object tag)
        {
            // Any key is accepted here, while Android throws IllegalArgumentException for a key
            // that is not an application resource id.
            tags[key] = tag;
        }

        public Java.Lang.Object GetTag(int key)
        {
            return tags.TryGetValue(key, out var tag) ? tag : null;
        }

        public View FindViewById(int id)
        {
            return Find(id);
        }

        public T FindViewById<T>(int id) where T : View
        {
            return (T)Find(id);
        }

        internal virtual View Find(int id)
        {
            // A view with no id (-1) matches FindViewById(-1) here, while Android returns null for
            // that id.
            return id == Id ? this : null;
        }

        public interface IOnClickListener
        {
            void OnClick(View v);
        }
    }

    public class ViewGroup : View, IViewParent
    {
        private readonly List<View> children = new List<View>();

        public ViewGroup(Context context) : base(context)
        {
        }

        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public int ChildCount
        {
            get { return children.Count; }
        }

        public View GetChildAt(int index)
        {
            return index >= 0 && index < children.Count ? children[index] : null;
        }

        public void AddView(View child)
        {
            AddView(child, -1);
        }

        public void AddView(View child, int index)
        {
            if (child.ParentGroup != null)
            {
                throw new Java.Lang.RuntimeException("IllegalStateException: The specified child already has a parent. You must call removeView() on the child's parent first.");
            }
            child.ParentGroup = this;
            child.Params ??= GenerateDefaultLayoutParams();
            children.Insert(index < 0 ? children.Count : index, child);
        }

        public void RemoveViewAt(int index)
        {
            children[index].ParentGroup = null;
            children.RemoveAt(index);
        }

        public void RemoveAllViews()
        {
            while (children.Count > 0)
            {
                RemoveViewAt(children.Count - 1);
            }
        }

        internal void RemoveView(View child)
        {
            var index = children.IndexOf(child);
            if (index >= 0)
            {
                RemoveViewAt(index);
            }
        }

        internal virtual LayoutParams GenerateDefaultLayoutParams()
        {
            return new MarginLayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);
        }

        internal override View Find(int id)
        {
            if (id == Id)
            {
                return this;
            }
            foreach (var child in children)
            {
                var found = child.Find(id);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; set; }

            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height)
            {
            }

            public int BottomMargin { get; set; }
        }
    }

    public class TouchDelegate : Java.Lang.Object
    {
        /// <summary>
        /// Both arguments are ignored, so the delegate view never gets touches, unlike Android,
        /// which forwards touches inside bounds to delegateView.
        /// </summary>
        public TouchDelegate(Rect bounds, View delegateView)
        {
        }
    }

    public class Window : Java.Lang.Object
    {
        internal WindowManagerFlags Flags;

        public void AddFlags(WindowManagerFlags flags)
        {
            Flags |= flags;
        }
    }

    [Flags]
    public enum WindowManagerFlags
    {
        KeepScreenOn = 0x80,
    }

    [Flags]
    public enum SoftInput
    {
        StateAlwaysHidden = 3,
        AdjustResize = 0x10,
        AdjustPan = 0x20,
    }

    public interface IMenu
    {
        IMenuItem FindItem(int id);
    }

    public interface IMenuItem
    {
        int ItemId { get; }
        IMenuItem SetActionView(View view);
        IMenuItem SetVisible(bool visible);
    }

    /// <summary>An options menu: the items a MenuInflater added; FindItem of any other id is null.</summary>
    internal sealed class Menu : Java.Lang.Object, IMenu
    {
        private readonly Dictionary<int, MenuItem> items = new Dictionary<int, MenuItem>();

        internal IEnumerable<View> ActionViews
        {
            get { return items.Values.Where(i => i.Visible && i.ActionView != null).Select(i => i.ActionView); }
        }

        public IMenuItem FindItem(int id)
        {
            return items.TryGetValue(id, out var item) ? item : null;
        }

        internal void Add(int id, bool visible)
        {
            items[id] = new MenuItem(id) { Visible = visible };
        }

        private sealed class MenuItem : Java.Lang.Object, IMenuItem
        {
            internal MenuItem(int id)
            {
                ItemId = id;
            }

            public int ItemId { get; }

            internal View ActionView { get; private set; }

            internal bool Visible { get; set; }

            public IMenuItem SetActionView(View view)
            {
                ActionView = view;
                return this;
            }

            public IMenuItem SetVisible(bool visible)
            {
                Visible = visible;
                return this;
            }
        }
    }
}

namespace Android.Views.Animations
{
    public abstract class Animation : Java.Lang.Object
    {
    }
}
