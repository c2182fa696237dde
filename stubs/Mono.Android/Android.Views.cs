// Stand-in for the Android host (Mono.Android): Android.Views and Android.Views.InputMethods.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8,
    }

    [Flags]
    public enum GravityFlags
    {
        Left = 3,
        CenterVertical = 16,
        Center = 17,
    }

    [Flags]
    public enum SystemUiFlags
    {
        HideNavigation = 2,
        ImmersiveSticky = 4096,
    }

    [Flags]
    public enum StatusBarVisibility
    {
        Visible = 0,
    }

    [Flags]
    public enum WindowManagerFlags
    {
        NotFocusable = 8,
        KeepScreenOn = 128,
    }

    public enum WindowFeatures
    {
        NoTitle = 1,
    }

    public class MotionEvent : Java.Lang.Object
    {
    }

    public class InflateException : Java.Lang.Exception
    {
        public InflateException(string message) : base(message)
        {
        }
    }

    /// <summary>A plain object: id, children, visibility, listeners. Nothing is measured or drawn.</summary>
    public class View : Java.Lang.Object
    {
        internal static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

        private ViewStates _visibility = ViewStates.Visible;
        private bool _enabled = true;
        private IOnSystemUiVisibilityChangeListener _systemUiVisibilityListener;
        private int _measuredWidth;
        private int _measuredHeight;

        public View(Context context)
        {
            Context = context;
        }

        /// <summary>Takes android:id, android:visibility and android:enabled from a layout.</summary>
        public View(Context context, IAttributeSet attrs) : this(context)
        {
            if (attrs == null)
                return;
            if (attrs.GetAttributeValue(AndroidNs.NamespaceName, "id") is string id)
                Id = ResourceTable.Reference(id);
            if (attrs.GetAttributeValue(AndroidNs.NamespaceName, "visibility") is string visibility)
                _visibility = Enum.Parse<ViewStates>(visibility, true);
            if (attrs.GetAttributeValue(AndroidNs.NamespaceName, "enabled") is string enabled)
                _enabled = bool.Parse(ResourceTable.Resolve(enabled));
        }

        protected View(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public interface IOnSystemUiVisibilityChangeListener
        {
            void OnSystemUiVisibilityChange(StatusBarVisibility visibility);
        }

        public Context Context { get; }

        public Resources Resources => Context.Resources;

        public int Id { get; set; } = -1;

        public ViewGroup Parent { get; internal set; }

        public virtual ViewStates Visibility
        {
            get => _visibility;
            set => _visibility = value;
        }

        public virtual bool Enabled
        {
            get => _enabled;
            set => _enabled = value;
        }

        public Java.Lang.Object Tag { get; set; }

        public bool Focusable { get; set; }

        public bool FocusableInTouchMode { get; set; }

        public bool Clickable { get; set; }

        public float Rotation { get; set; }

        public ViewGroup.LayoutParams LayoutParameters { get; set; }

        public StatusBarVisibility SystemUiVisibility { get; set; }

        public Drawable Background { get; set; }

        public int PaddingLeft { get; private set; }

        public int PaddingTop { get; private set; }

        public int PaddingRight { get; private set; }

        public int PaddingBottom { get; private set; }

        public int MeasuredWidth => _measuredWidth;

        public int MeasuredHeight => _measuredHeight;

        /// <summary>Whether the view is in a window that is showing (an activity's or a dialog's).</summary>
        internal bool IsAttached { get; private set; }

        public event EventHandler Click;

        /// <summary>Calls the click listeners; true when there was one.</summary>
        public virtual bool PerformClick()
        {
            var click = Click;
            if (click == null)
                return false;
            click(this, EventArgs.Empty);
            return true;
        }

        public bool HasOnClickListeners => Click != null;

        public T FindViewById<T>(int id) where T : View => (T)FindViewTraversal(id);

        public View FindViewById(int id) => FindViewTraversal(id);

        internal virtual View FindViewTraversal(int id) => id == Id ? this : null;

        public bool Post(Action action)
        {
            Android.OS.Looper.MainLooper.Post(action, 0);
            return true;
        }

        public bool PostDelayed(Action action, long delayMillis)
        {
            Android.OS.Looper.MainLooper.Post(action, delayMillis);
            return true;
        }

        /// <summary>Asks for a redraw; nothing is drawn here.</summary>
        public void PostInvalidate()
        {
        }

        public void SetBackgroundResource(int resid)
        {
            Background = resid == 0 ? null : ResourceTable.Drawable(resid);
        }

        public void SetBackgroundColor(Color color)
        {
            Background = new ColorDrawable(color);
        }

        public void SetPadding(int left, int top, int right, int bottom)
        {
            PaddingLeft = left;
            PaddingTop = top;
            PaddingRight = right;
            PaddingBottom = bottom;
        }

        /// <summary>Keeps the listener; there are no system bars here whose change it would hear of.</summary>
        public void SetOnSystemUiVisibilityChangeListener(IOnSystemUiVisibilityChangeListener listener)
        {
            _systemUiVisibilityListener = listener;
        }

        public bool RequestFocus() => Focusable || FocusableInTouchMode;

        public static int ResolveSize(int size, int measureSpec)
        {
            int mode = measureSpec & unchecked((int)0xC0000000);
            int specSize = measureSpec & 0x3FFFFFFF;
            if (mode == 0x40000000)
                return specSize;
            if (mode == unchecked((int)0x80000000))
                return Math.Min(size, specSize);
            return size;
        }

        protected void SetMeasuredDimension(int measuredWidth, int measuredHeight)
        {
            _measuredWidth = measuredWidth;
            _measuredHeight = measuredHeight;
        }

        protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
        }

        protected virtual void OnDraw(Canvas canvas)
        {
        }

        public virtual bool OnTouchEvent(MotionEvent e) => false;

        protected virtual void OnFinishInflate()
        {
        }

        protected virtual void OnDetachedFromWindow()
        {
        }

        internal void FinishInflate() => OnFinishInflate();

        internal virtual void DispatchAttachedToWindow()
        {
            IsAttached = true;
        }

        internal virtual void DispatchDetachedFromWindow()
        {
            IsAttached = false;
            OnDetachedFromWindow();
        }
    }

    public class ViewGroup : View
    {
        private readonly List<View> _children = new List<View>();

        public ViewGroup(Context context) : base(context)
        {
        }

        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected ViewGroup(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public int ChildCount => _children.Count;

        public View GetChildAt(int index) => index >= 0 && index < _children.Count ? _children[index] : null;

        public void AddView(View child) => AddView(child, -1, child.LayoutParameters);

        public void AddView(View child, LayoutParams layoutParams) => AddView(child, -1, layoutParams);

        internal virtual void AddView(View child, int index, LayoutParams layoutParams)
        {
            if (layoutParams != null)
                child.LayoutParameters = layoutParams;
            _children.Insert(index < 0 ? _children.Count : index, child);
            child.Parent = this;
            if (IsAttached)
                child.DispatchAttachedToWindow();
        }

        public void RemoveView(View view)
        {
            if (!_children.Remove(view))
                return;
            view.Parent = null;
            if (view.IsAttached)
                view.DispatchDetachedFromWindow();
        }

        public void RemoveAllViews()
        {
            foreach (var child in _children.ToArray())
                RemoveView(child);
        }

        internal int IndexOfChild(View child) => _children.IndexOf(child);

        public virtual bool OnInterceptTouchEvent(MotionEvent ev) => false;

        internal override View FindViewTraversal(int id)
        {
            if (id == Id)
                return this;
            foreach (var child in _children.ToArray())
            {
                var found = child.FindViewTraversal(id);
                if (found != null)
                    return found;
            }
            return null;
        }

        internal override void DispatchAttachedToWindow()
        {
            base.DispatchAttachedToWindow();
            foreach (var child in _children.ToArray())
                child.DispatchAttachedToWindow();
        }

        internal override void DispatchDetachedFromWindow()
        {
            foreach (var child in _children.ToArray())
                child.DispatchDetachedFromWindow();
            base.DispatchDetachedFromWindow();
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;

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

            public int LeftMargin { get; set; }

            public int TopMargin { get; set; }

            public int RightMargin { get; set; }

            public int BottomMargin { get; set; }

            public void SetMargins(int left, int top, int right, int bottom)
            {
                LeftMargin = left;
                TopMargin = top;
                RightMargin = right;
                BottomMargin = bottom;
            }
        }
    }

    /// <summary>A placeholder in a layout that is replaced by its layout when inflated.</summary>
    public sealed class ViewStub : View
    {
        private readonly int _layoutResource;
        private readonly int _inflatedId = -1;

        public ViewStub(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Visibility = ViewStates.Gone;
            if (attrs.GetAttributeValue(AndroidNs.NamespaceName, "layout") is string layout)
                _layoutResource = ResourceTable.Reference(layout);
            if (attrs.GetAttributeValue(AndroidNs.NamespaceName, "inflatedId") is string inflatedId)
                _inflatedId = ResourceTable.Reference(inflatedId);
        }

        public LayoutInflater LayoutInflater { get; set; }

        public View Inflate()
        {
            var parent = Parent ?? throw new InvalidOperationException("ViewStub must have a non-null ViewGroup viewParent");
            var view = (LayoutInflater ?? LayoutInflater.From(Context)).Inflate(_layoutResource, parent, false);
            if (_inflatedId != -1)
                view.Id = _inflatedId;
            int index = parent.IndexOfChild(this);
            parent.RemoveView(this);
            parent.AddView(view, index, LayoutParameters);
            return view;
        }
    }

    /// <summary>
    /// Builds views from the project's layout XML, read at run time from the resource designer
    /// assembly. Android widget names map to the stand-in widgets; other names to a class of a
    /// loaded assembly with that C# name or [Register] name, made through its
    /// (Context, IAttributeSet) constructor.
    /// </summary>
    public class LayoutInflater : Java.Lang.Object
    {
        private static readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();

        private readonly Context _context;

        private LayoutInflater(Context context)
        {
            _context = context;
        }

        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        public static LayoutInflater FromContext(Context context) => new LayoutInflater(context);

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        /// <summary>
        /// Returns root when the layout is attached to it, else the layout's own root view.
        /// </summary>
        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var element = ResourceTable.Layout(resource).Root;
            if (element.Name.LocalName == "merge")
            {
                if (root == null || !attachToRoot)
                    throw new InflateException("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
                InflateChildren(element, root);
                return root;
            }
            var view = CreateView(element);
            InflateChildren(element, view);
            view.FinishInflate();
            if (root != null && attachToRoot)
            {
                root.AddView(view);
                return root;
            }
            return view;
        }

        private void InflateChildren(XElement element, View parent)
        {
            foreach (var child in element.Elements())
            {
                var name = child.Name.LocalName;
                if (name == "requestFocus" || name == "tag")
                    continue;
                if (!(parent is ViewGroup group))
                    throw new InflateException($"<{name}> is inside <{element.Name.LocalName}>, which is not a ViewGroup");
                if (name == "include")
                {
                    Include(child, group);
                    continue;
                }
                var view = CreateView(child);
                InflateChildren(child, view);
                view.FinishInflate();
                group.AddView(view);
            }
        }

        private void Include(XElement include, ViewGroup parent)
        {
            var layout = (string)include.Attribute("layout") ?? throw new InflateException("<include /> needs a layout attribute");
            int before = parent.ChildCount;
            Inflate(ResourceTable.Reference(layout), parent, true);
            if (parent.ChildCount != before + 1)
                return;
            var view = parent.GetChildAt(before);
            var attrs = new XmlAttributeSet(include);
            if (attrs.GetAttributeValue(View.AndroidNs.NamespaceName, "id") is string id)
                view.Id = ResourceTable.Reference(id);
            if (attrs.GetAttributeValue(View.AndroidNs.NamespaceName, "visibility") is string visibility)
                view.Visibility = Enum.Parse<ViewStates>(visibility, true);
        }

        private View CreateView(XElement element)
        {
            var name = element.Name.LocalName == "view" ? (string)element.Attribute("class") : element.Name.LocalName;
            var type = ViewType(name) ?? throw new InflateException($"Error inflating class {name}: no such class");
            var constructor = type.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null,
                new[] { typeof(Context), typeof(IAttributeSet) }, null)
                ?? throw new InflateException($"Error inflating class {name}: no (Context, IAttributeSet) constructor");
            try
            {
                return (View)constructor.Invoke(new object[] { _context, new XmlAttributeSet(element) });
            }
            catch (TargetInvocationException e)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        /// <summary>
        /// "TextView" and other bare names are Android widgets; "androidx.x.y.Name" and
        /// "com.google.android.material.x.Name" are the stand-in's AndroidX and Material views;
        /// other dotted names are project views, by C# name or [Register] name.
        /// </summary>
        private static Type ViewType(string name)
        {
            lock (_types)
            {
                if (_types.TryGetValue(name, out var cached))
                    return cached;
                var host = typeof(View).Assembly;
                Type type;
                if (!name.Contains('.'))
                    type = host.GetType($"Android.Widget.{name}") ?? host.GetType($"Android.Views.{name}");
                else
                {
                    var javaName = name.StartsWith("com.") ? name.Substring(4) : name;
                    type = host.GetTypes().FirstOrDefault(t => string.Equals(t.FullName, javaName, StringComparison.OrdinalIgnoreCase))
                        ?? AppDomain.CurrentDomain.GetAssemblies().Where(a => a != host && !a.IsDynamic)
                            .SelectMany(LoadableTypes)
                            .FirstOrDefault(t => typeof(View).IsAssignableFrom(t)
                                && (t.FullName == name || t.GetCustomAttribute<RegisterAttribute>()?.Name == name
                                    || string.Equals(t.Namespace + "." + t.Name, name, StringComparison.OrdinalIgnoreCase)));
                }
                if (type != null && !typeof(View).IsAssignableFrom(type))
                    type = null;
                _types[name] = type;
                return type;
            }
        }

        private static IEnumerable<Type> LoadableTypes(Assembly assembly)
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
    }

    public class WindowManagerLayoutParams : ViewGroup.LayoutParams
    {
        internal WindowManagerLayoutParams() : base(MatchParent, MatchParent)
        {
        }

        public GravityFlags Gravity { get; set; }

        public WindowManagerFlags Flags { get; set; }
    }

    /// <summary>An activity's or dialog's window; its decor view holds the content.</summary>
    public class Window : Java.Lang.Object
    {
        internal Window(Context context)
        {
            DecorView = new Android.Widget.FrameLayout(context);
        }

        public View DecorView { get; }

        internal ViewGroup Content => (ViewGroup)DecorView;

        public WindowManagerLayoutParams Attributes { get; } = new WindowManagerLayoutParams();

        public void AddFlags(WindowManagerFlags flags)
        {
            Attributes.Flags |= flags;
        }

        public void ClearFlags(WindowManagerFlags flags)
        {
            Attributes.Flags &= ~flags;
        }

        public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask)
        {
            Attributes.Flags = (Attributes.Flags & ~mask) | (flags & mask);
        }

        public void SetLayout(int width, int height)
        {
            Attributes.Width = width;
            Attributes.Height = height;
        }
    }
}

namespace Android.Views.InputMethods
{
    [Flags]
    public enum ShowFlags
    {
        Forced = 2,
    }

    /// <summary>There is no soft keyboard here, so none is shown.</summary>
    public class InputMethodManager : Java.Lang.Object
    {
        internal InputMethodManager()
        {
        }

        public bool ShowSoftInput(View view, ShowFlags flags) => false;
    }
}
