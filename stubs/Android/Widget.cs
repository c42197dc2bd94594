// Stand-in for the Android platform (Mono.Android): Android.Widget (text views, buttons, images, layouts,
// adapter views, toasts). Widgets keep what they are given; nothing is measured or drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Text.Method;
using Android.Text.Style;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public class TextView : View
    {
        private readonly List<ClickableSpan> links = new List<ClickableSpan>();
        private string text = "";
        private IInputFilter[] filters = new IInputFilter[0];
        internal int Selection;

        public TextView(Context context) : base(context) { }
        public TextView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        /// <summary>Setting it applies the length filters, puts the cursor at the end and raises the text-change events.</summary>
        public string Text
        {
            get
            {
                return text;
            }
            set
            {
                links.Clear();
                SetText(value);
            }
        }

        public string Hint { get; set; }

        public IKeyListener KeyListener { get; set; }

        public bool LinksClickable { get; set; }

        public IMovementMethod MovementMethod { get; set; }

        public event EventHandler<TextChangedEventArgs> BeforeTextChanged;

        public event EventHandler<TextChangedEventArgs> TextChanged;

        public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;

        private void SetText(string value)
        {
            value ??= "";
            // Only length filters are applied, while Android runs every filter in the array on the
            // new text.
            foreach (var filter in filters.OfType<InputFilterLengthFilter>())
            {
                value = value.Length > filter.Max ? value.Substring(0, filter.Max) : value;
            }
            var old = text;
            BeforeTextChanged?.Invoke(this, new TextChangedEventArgs(old.Length, value.Length));
            text = value;
            Selection = value.Length;
            TextChanged?.Invoke(this, new TextChangedEventArgs(old.Length, value.Length));
            AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs());
        }

        /// <summary>Appends the plain text; the clickable spans it carries are kept (a tap on the view clicks the first).</summary>
        public void Append(ISpanned text)
        {
            SetText(this.text + text);
            links.AddRange((text as SpannableString)?.Spans.OfType<ClickableSpan>() ?? new ClickableSpan[0]);
        }

        public void SetFilters(IInputFilter[] filters)
        {
            this.filters = filters ?? new IInputFilter[0];
        }

        public void SetTextColor(Color color)
        {
        }

        public void SetLinkTextColor(Color color)
        {
        }

        public void SetTypeface(Typeface tf, TypefaceStyle style)
        {
        }

        public override bool PerformClick()
        {
            // Android routes a link tap through the movement method's touch handling to the span
            // under the finger, while this stub clicks the first kept span wherever the tap was.
            if (Enabled && MovementMethod != null && links.Count > 0)
            {
                links[0].OnClick(this);
                return true;
            }
            return base.PerformClick();
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
        public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public int SelectionStart
        {
            get { return Selection; }
        }

        public void SetSelection(int index)
        {
            if (index < 0 || index > Text.Length)
            {
                throw new Java.Lang.RuntimeException("IndexOutOfBoundsException: setSelection " + index + " is out of bounds");
            }
            Selection = index;
        }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { }
        public Button(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class CompoundButton : Button
    {
        public CompoundButton(Context context) : base(context) { }
        public CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public bool Checked { get; set; }

        /// <summary>A tap toggles the check, then runs the click handlers.</summary>
        public override bool PerformClick()
        {
            // Android's CompoundButton toggles whatever Enabled is, but here only an enabled
            // button toggles. Because Clickable is set only by adding a handler, the call can
            // toggle and still return false, whereas an Android check box is clickable from the
            // start.
            if (Enabled)
            {
                Checked = !Checked;
            }
            return base.PerformClick();
        }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context) { }
        public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }
        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public Drawable Drawable { get; private set; }

        public void SetImageResource(int resId)
        {
            Drawable = new BitmapDrawable(new Bitmap(resId, 1, 1));
        }

        public void SetImageBitmap(Bitmap bm)
        {
            Drawable = bm == null ? null : new BitmapDrawable(bm);
        }
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context) { }
        public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class ProgressBar : View
    {
        public ProgressBar(Context context) : base(context) { }
        public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public int Progress { get; set; }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        internal override ViewGroup.LayoutParams GenerateDefaultLayoutParams()
        {
            return new LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);
        }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
        }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }
        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context) { }
        public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context) : base(context) { }
        public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public abstract class BaseAdapter : Java.Lang.Object
    {
        internal readonly List<AdapterView> Views = new List<AdapterView>();

        public abstract int Count { get; }

        public virtual bool HasStableIds
        {
            get { return false; }
        }

        public abstract Java.Lang.Object GetItem(int position);

        public abstract long GetItemId(int position);

        public abstract View GetView(int position, View convertView, ViewGroup parent);

        /// <summary>Re-binds every adapter view showing this adapter.</summary>
        public virtual void NotifyDataSetChanged()
        {
            foreach (var view in Views.ToArray())
            {
                view.Bind();
            }
        }
    }

    /// <summary>Shows every item of its adapter as a child (GetView for each position).</summary>
    public abstract class AdapterView : ViewGroup
    {
        private BaseAdapter adapter;

        protected AdapterView(Context context) : base(context) { }
        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public BaseAdapter Adapter
        {
            get
            {
                return adapter;
            }
            set
            {
                adapter?.Views.Remove(this);
                adapter = value;
                adapter?.Views.Add(this);
                Bind();
            }
        }

        public int SelectedItemPosition { get; private set; }

        public Java.Lang.Object SelectedItem
        {
            get { return adapter != null && SelectedItemPosition < adapter.Count ? adapter.GetItem(SelectedItemPosition) : null; }
        }

        public void SetSelection(int position)
        {
            SelectedItemPosition = position;
        }

        internal void Bind()
        {
            ActivityThread.RunOnUi(() =>
            {
                RemoveAllViews();
                // Every position is built on each bind with a null convertView. Android's list and
                // spinner instead create only the rows on screen and reuse old ones.
                for (int i = 0; adapter != null && i < adapter.Count; i++)
                {
                    var item = adapter.GetView(i, null, this);
                    var position = i;
                    if (this is Spinner)
                    {
                        // The spinner's drop-down and its choice in one: a tap on an item selects it.
                        item.Click += (sender, args) => SetSelection(position);
                    }
                    AddView(item);
                }
            });
        }
    }

    /// <summary>Each item as a text view with its ToString().</summary>
    public class ArrayAdapter<T> : BaseAdapter
    {
        private readonly Context context;
        private readonly IList<T> objects;

        /// <summary>
        /// textViewResourceId is ignored: Android inflates that layout for each row, while GetView
        /// here makes a plain TextView.
        /// </summary>
        public ArrayAdapter(Context context, int textViewResourceId, IList<T> objects)
        {
            this.context = context;
            this.objects = objects;
        }

        public override int Count
        {
            get { return objects.Count; }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return Java.Lang.Object.Wrap(objects[position]);
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            return new TextView(context) { Text = objects[position]?.ToString() };
        }
    }

    public class ListView : AdapterView
    {
        public ListView(Context context) : base(context) { }
        public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class Spinner : AdapterView
    {
        public Spinner(Context context) : base(context) { }
        public Spinner(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public enum ToastLength
    {
        Short = 0,
        Long = 1,
    }

    /// <summary>Showing a toast records its text in ActivityThread.Toasts.</summary>
    public class Toast : Java.Lang.Object
    {
        private readonly string text;

        private Toast(string text)
        {
            this.text = text;
        }

        public static Toast MakeText(Context context, string text, ToastLength duration)
        {
            // Context and duration are ignored, and nothing is displayed.
            return new Toast(text);
        }

        public void Show()
        {
            ActivityThread.AddToast(text);
        }
    }
}
