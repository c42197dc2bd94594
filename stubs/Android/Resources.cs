// Stand-in for the Android platform (Mono.Android): Android.Resource, Android.Content.Res, Android.Util and the
// LayoutInflater and MenuInflater. Ids and names come from the app's generated-style `Resource` class; layouts, menus and
// values from the app's embedded resources `layout/<name>.xml`, `menu/<name>.xml` and `values/<file>.xml`. Draws nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android
{
    public sealed class Resource
    {
        public sealed class Id
        {
            public const int Content = 16908290;
            public const int Home = 16908332;
        }

        public sealed class Layout
        {
            public const int SimpleSpinnerItem = 17367048;
        }
    }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        internal readonly ResourceTable Table;

        internal Resources(ResourceTable table)
        {
            Table = table;
        }

        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();

        public Configuration Configuration { get; } = new Configuration();

        public string GetString(int id)
        {
            return Table.Value("string", id);
        }

        public Color GetColor(int id)
        {
            return Color.Parse(Table.Value("color", id));
        }

        /// <summary>Art is not shipped: every drawable is a blank 1x1 bitmap that remembers its id.</summary>
        public Drawable GetDrawable(int id)
        {
            return new BitmapDrawable(new Bitmap(id, 1, 1));
        }
    }

    public class Configuration : Java.Lang.Object
    {
        /// <summary>Screen size class bits: SIZE_NORMAL.</summary>
        public int ScreenLayout { get; set; } = 2;
    }

    public class AssetManager : Java.Lang.Object
    {
        internal static readonly AssetManager Instance = new AssetManager();
    }

    /// <summary>The app's resources: names and ids from its `Resource` class, values and layouts from its embedded XML.</summary>
    internal sealed class ResourceTable
    {
        internal const string AndroidNs = "http://schemas.android.com/apk/res/android";
        private static readonly Dictionary<Assembly, ResourceTable> Tables = new Dictionary<Assembly, ResourceTable>();
        private static readonly ResourceTable Empty = new ResourceTable(null, null);
        internal readonly Assembly Assembly;
        private readonly Dictionary<string, int> ids = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<int, string> names = new Dictionary<int, string>();
        private readonly Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private Dictionary<string, Type> viewTypes;

        private ResourceTable(Assembly assembly, Type resource)
        {
            Assembly = assembly;
            if (resource == null)
            {
                return;
            }
            foreach (var kind in resource.GetNestedTypes())
            {
                foreach (var field in kind.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.IsLiteral && f.FieldType == typeof(int)))
                {
                    var name = kind.Name.ToLowerInvariant() + "/" + field.Name;
                    ids[name] = (int)field.GetRawConstantValue();
                    names[ids[name]] = name;
                }
            }
            foreach (var file in assembly.GetManifestResourceNames().Where(n => n.StartsWith("values/", StringComparison.OrdinalIgnoreCase)))
            {
                using (var stream = assembly.GetManifestResourceStream(file))
                {
                    foreach (var e in XDocument.Load(stream).Root.Elements())
                    {
                        values[e.Name.LocalName + "/" + (string)e.Attribute("name")] = e.Value;
                    }
                }
            }
        }

        /// <summary>The table of the first assembly in the type's ancestry that has a Resource class, else the launched app's.</summary>
        internal static ResourceTable For(Type type)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var table = Of(t.Assembly);
                if (table != null)
                {
                    return table;
                }
            }
            return (ActivityThread.AppAssembly != null ? Of(ActivityThread.AppAssembly) : null) ?? Empty;
        }

        private static ResourceTable Of(Assembly assembly)
        {
            if (assembly == typeof(ResourceTable).Assembly)
            {
                return null;
            }
            lock (Tables)
            {
                if (!Tables.TryGetValue(assembly, out var table))
                {
                    var resource = Types(assembly).FirstOrDefault(t => t.Name == "Resource" && t.GetNestedType("Layout") != null);
                    Tables[assembly] = table = resource == null ? null : new ResourceTable(assembly, resource);
                }
                return table;
            }
        }

        private static IEnumerable<Type> Types(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }

        /// <summary>"@+id/x", "@layout/x", "@android:id/home" → the id, or -1 (View.NoId) when unknown.</summary>
        internal int Id(string reference)
        {
            var m = Regex.Match(reference ?? "", @"^@\+?(android:)?(\w+)/(\w+)$");
            if (!m.Success)
            {
                return -1;
            }
            // Only the three ids declared on Android.Resource above resolve for "@android:..."
            // references. Any other platform resource gives -1, though it exists on a device.
            if (m.Groups[1].Success)
            {
                var field = typeof(Resource).GetNestedType(m.Groups[2].Value, BindingFlags.Public | BindingFlags.IgnoreCase)?
                    .GetField(m.Groups[3].Value, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
                return field == null ? -1 : (int)field.GetRawConstantValue();
            }
            return ids.TryGetValue(m.Groups[2].Value + "/" + m.Groups[3].Value, out var id) ? id : -1;
        }

        private string Name(string kind, int id)
        {
            if (!names.TryGetValue(id, out var name) || !name.StartsWith(kind + "/"))
            {
                throw new Java.Lang.RuntimeException("Resources$NotFoundException: " + kind + " resource ID #0x" + id.ToString("x"));
            }
            return name;
        }

        /// <summary>The value of a string/color resource, following "@kind/name" references.</summary>
        internal string Value(string kind, int id)
        {
            return Value(Name(kind, id));
        }

        private string Value(string name)
        {
            if (!values.TryGetValue(name, out var value))
            {
                throw new Java.Lang.RuntimeException("Resources$NotFoundException: " + name);
            }
            if (value.StartsWith("@"))
            {
                return Value(value.Substring(1));
            }
            return name.StartsWith("string/") ? Unescape(value) : value.Trim();
        }

        private static string Unescape(string s)
        {
            s = s.Trim();
            if (s.Length > 1 && s[0] == '"' && s[s.Length - 1] == '"')
            {
                s = s.Substring(1, s.Length - 2);
            }
            return Regex.Replace(s, @"\\(.)", m => m.Groups[1].Value == "n" ? "\n" : m.Groups[1].Value == "t" ? "\t" : m.Groups[1].Value);
        }

        /// <summary>A layout attribute's text: literal, or "@string/x".</summary>
        internal string Text(string value)
        {
            return value != null && value.StartsWith("@string/") ? Value(value.Substring(1)) : value;
        }

        internal XElement Layout(int id)
        {
            return Xml("layout", id);
        }

        /// <summary>The embedded kind/name.xml of a layout or menu id.</summary>
        internal XElement Xml(string kind, int id)
        {
            var file = Name(kind, id) + ".xml";
            var resource = Assembly.GetManifestResourceNames().FirstOrDefault(n => string.Equals(n, file, StringComparison.OrdinalIgnoreCase));
            if (resource == null)
            {
                throw new Java.Lang.RuntimeException("Resources$NotFoundException: no embedded " + file);
            }
            using (var stream = Assembly.GetManifestResourceStream(resource))
            {
                return XDocument.Load(stream).Root;
            }
        }

        /// <summary>A layout element's view class: Android.Widget/Android.Views for plain names, else by full name (case-insensitive).</summary>
        internal Type ViewType(string tag)
        {
            lock (Tables)
            {
                if (viewTypes == null)
                {
                    viewTypes = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
                    foreach (var t in Types(typeof(View).Assembly).Concat(Assembly == null ? new Type[0] : Types(Assembly)))
                    {
                        if (typeof(View).IsAssignableFrom(t) && !t.IsAbstract && t.FullName != null)
                        {
                            viewTypes[t.FullName] = t;
                        }
                    }
                }
                var names = tag.Contains('.') ? new[] { tag } : new[] { "Android.Widget." + tag, "Android.Views." + tag, "Android.Webkit." + tag };
                return names.Select(n => viewTypes.TryGetValue(n, out var t) ? t : null).FirstOrDefault(t => t != null);
            }
        }
    }
}

namespace Android.Util
{
    public interface IAttributeSet
    {
        string GetAttributeValue(string namespaceURI, string name);
    }

    public class DisplayMetrics : Java.Lang.Object
    {
        /// <summary>
        /// This starts at 1 here, so a dip is one pixel. On a device it is the screen's density.
        /// </summary>
        public float Density { get; set; } = 1f;
    }

    /// <summary>
    /// Only pixels and dips exist here; Android also has Sp, Pt, In and Mm.
    /// </summary>
    public enum ComplexUnitType
    {
        Px = 0,
        Dip = 1,
    }

    public class TypedValue : Java.Lang.Object
    {
        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics)
        {
            return unit == ComplexUnitType.Dip ? value * metrics.Density : value;
        }
    }

    public static class Log
    {
        /// <summary>
        /// This writes to standard error instead of logcat and returns 0, where Android returns the
        /// number of bytes written.
        /// </summary>
        public static int Error(string tag, string msg)
        {
            Console.Error.WriteLine("E/" + tag + ": " + msg);
            return 0;
        }
    }
}

namespace Android.Views
{
    /// <summary>Builds views from the app's layout XML (see ResourceTable.ViewType for the element → class mapping).</summary>
    /// <summary>Adds the items of the app's menu/name.xml (id, visible) to the menu.</summary>
    public class MenuInflater : Java.Lang.Object
    {
        private readonly ResourceTable table;

        internal MenuInflater(Context context)
        {
            table = ResourceTable.For(context.GetType());
        }

        /// <summary>
        /// Only each item's id and visible are read. Title, icon, showAsAction, groups and submenus
        /// in the XML are ignored here.
        /// </summary>
        public void Inflate(int menuRes, IMenu menu)
        {
            foreach (var item in table.Xml("menu", menuRes).Elements("item"))
            {
                ((Menu)menu).Add(table.Id((string)item.Attribute(XName.Get("id", ResourceTable.AndroidNs))),
                    (bool?)item.Attribute(XName.Get("visible", ResourceTable.AndroidNs)) ?? true);
            }
        }
    }

    public class LayoutInflater : Java.Lang.Object
    {
        private readonly Context context;
        private readonly ResourceTable table;

        private LayoutInflater(Context context)
        {
            this.context = context;
            table = ResourceTable.For(context.GetType());
        }

        public static LayoutInflater From(Context context)
        {
            return new LayoutInflater(context);
        }

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var xml = table.Layout(resource);
            if (xml.Name.LocalName == "merge")
            {
                if (root == null || !attachToRoot)
                {
                    throw new Java.Lang.RuntimeException("InflateException: <merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
                }
                AddChildren(xml, root);
                return root;
            }
            var view = Create(xml);
            if (root != null)
            {
                // The layout params are the root's defaults, so layout_width, layout_height and
                // the other layout_ attributes of the XML are not applied as Android applies them.
                view.LayoutParameters = root.GenerateDefaultLayoutParams();
            }
            if (root != null && attachToRoot)
            {
                root.AddView(view);
                return root;
            }
            return view;
        }

        private void AddChildren(XElement xml, ViewGroup parent)
        {
            foreach (var e in xml.Elements())
            {
                if (e.Name.LocalName == "include")
                {
                    var included = table.Layout(table.Id((string)e.Attribute("layout")));
                    if (included.Name.LocalName == "merge")
                    {
                        AddChildren(included, parent);
                        continue;
                    }
                    var view = Create(included);
                    Apply(view, e);
                    parent.AddView(view);
                }
                else if (e.Name.LocalName != "requestFocus")
                {
                    parent.AddView(Create(e));
                }
            }
        }

        private View Create(XElement e)
        {
            // An unknown element falls back to a plain ViewGroup or View. Android throws an
            // InflateException for a class it cannot find.
            var type = table.ViewType(e.Name.LocalName) ?? (e.HasElements ? typeof(ViewGroup) : typeof(View));
            View view;
            try
            {
                var withAttrs = type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) });
                view = (View)(withAttrs != null ? withAttrs.Invoke(new object[] { context, new AttributeSet(e) }) : Activator.CreateInstance(type, context));
            }
            catch (TargetInvocationException x)
            {
                ExceptionDispatchInfo.Capture(x.InnerException).Throw();
                throw;
            }
            Apply(view, e);
            if (view is ViewGroup group)
            {
                AddChildren(e, group);
            }
            return view;
        }

        /// <summary>
        /// Only these attributes are applied. Padding, sizes, styles and the rest take effect only
        /// where a view's own constructor reads them from the attribute set.
        /// </summary>
        private void Apply(View view, XElement e)
        {
            string A(string name) => (string)e.Attribute(XName.Get(name, ResourceTable.AndroidNs));
            if (A("id") != null)
            {
                view.Id = table.Id(A("id"));
            }
            switch (A("visibility"))
            {
                case "invisible":
                    view.Visibility = ViewStates.Invisible;
                    break;
                case "gone":
                    view.Visibility = ViewStates.Gone;
                    break;
            }
            if (A("enabled") != null)
            {
                view.Enabled = A("enabled") == "true";
            }
            if (view is TextView textView)
            {
                if (A("text") != null)
                {
                    textView.Text = table.Text(A("text"));
                }
                if (A("hint") != null)
                {
                    textView.Hint = table.Text(A("hint"));
                }
            }
            if (view is CompoundButton button && A("checked") != null)
            {
                button.Checked = A("checked") == "true";
            }
        }

        private sealed class AttributeSet : Java.Lang.Object, IAttributeSet
        {
            private readonly XElement element;

            internal AttributeSet(XElement element)
            {
                this.element = element;
            }

            public string GetAttributeValue(string namespaceURI, string name)
            {
                return (string)element.Attribute(XName.Get(name, namespaceURI ?? ""));
            }
        }
    }
}
