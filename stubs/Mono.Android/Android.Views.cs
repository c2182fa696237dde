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
        CenterHorizontal = 1,
        Left = 3,
        Right = 5,
        CenterVertical = 16,
        Center = 17,
    }

    [Flags]
    public enum SystemUiFlags
    {
        HideNavigation = 2,
        Fullscreen = 4,
        LayoutStable = 256,
        LayoutHideNavigation = 512,
        LayoutFullscreen = 1024,
        ImmersiveSticky = 4096,
    }

    [Flags]
    public enum SoftInput
    {
        StateHidden = 2,
        StateAlwaysHidden = 3,
        AdjustResize = 16,
        AdjustPan = 32,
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

    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
        Cancel = 3,
    }

    /// <summary>One touch of one finger, at a point of the view it is given to.</summary>
    public class MotionEvent : Java.Lang.Object
    {
        private MotionEvent(long downTime, long eventTime, MotionEventActions action, float x, float y)
        {
            DownTime = downTime;
            EventTime = eventTime;
            Action = action;
            X = x;
            Y = y;
        }

        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState)
        {
            return new MotionEvent(downTime, eventTime, action, x, y);
        }

        public long DownTime { get; }

        public long EventTime { get; }

        public MotionEventActions Action { get; }

        public MotionEventActions ActionMasked => Action;

        public float X { get; }

        public float Y { get; }

        public float GetX() => X;

        public float GetY() => Y;

        /// <summary>The same touch in the coordinates of a view at (left, top) of this one.</summary>
        internal MotionEvent Offset(float left, float top) => new MotionEvent(DownTime, EventTime, Action, X - left, Y - top);
    }

    /// <summary>
    /// Tells taps, double taps and long presses apart, on the main loop's clock: a press held for
    /// LongPressTimeout is a long press; a release is a single tap once DoubleTapTimeout passes
    /// without a second press, which makes it a double tap; a move past TouchSlop is neither.
    /// </summary>
    public class GestureDetector : Java.Lang.Object
    {
        public const int LongPressTimeout = 500;
        public const int DoubleTapTimeout = 300;
        private const int TouchSlop = 8;

        private readonly IOnGestureListener _listener;
        private MotionEvent _down;
        private MotionEvent _pendingTap;
        private bool _inLongPress;
        private bool _moved;
        private int _generation;

        public GestureDetector(Context context, IOnGestureListener listener)
        {
            _listener = listener;
        }

        public GestureDetector(IOnGestureListener listener) : this(null, listener)
        {
        }

        public bool IsLongpressEnabled { get; set; } = true;

        public event EventHandler<SingleTapConfirmedEventArgs> SingleTapConfirmed;

        public event EventHandler<DoubleTapEventArgs> DoubleTap;

        public bool OnTouchEvent(MotionEvent e)
        {
            bool handled = false;
            switch (e.Action)
            {
                case MotionEventActions.Down:
                    int generation = ++_generation;
                    // Any second press before the first tap is confirmed makes a double tap here;
                    // Android also needs it to land near the first tap.
                    if (_pendingTap != null)
                    {
                        var first = _pendingTap;
                        _pendingTap = null;
                        var args = new DoubleTapEventArgs(true, first);
                        if (DoubleTap != null)
                        {
                            DoubleTap(this, args);
                            handled |= args.Handled;
                        }
                        else
                        {
                            handled |= (_listener as IOnDoubleTapListener)?.OnDoubleTap(first) ?? false;
                        }
                    }
                    _down = e;
                    _moved = false;
                    _inLongPress = false;
                    handled |= _listener?.OnDown(e) ?? false;
                    if (IsLongpressEnabled)
                    {
                        Android.OS.Looper.MainLooper.Post(() =>
                        {
                            if (generation == _generation && _down != null && !_moved)
                            {
                                _inLongPress = true;
                                _listener?.OnLongPress(_down);
                            }
                        }, LongPressTimeout);
                    }
                    break;
                case MotionEventActions.Move:
                    if (_down != null && (_moved || Math.Abs(e.X - _down.X) > TouchSlop || Math.Abs(e.Y - _down.Y) > TouchSlop))
                    {
                        _moved = true;
                        // The distances are the current point less the press point, over the whole
                        // gesture; Android passes the previous point less the current one, since
                        // the last scroll.
                        handled |= _listener?.OnScroll(_down, e, e.X - _down.X, e.Y - _down.Y) ?? false;
                    }
                    break;
                case MotionEventActions.Up:
                    if (_down != null && !_moved && !_inLongPress)
                    {
                        handled |= _listener?.OnSingleTapUp(e) ?? false;
                        var tap = _pendingTap = _down;
                        Android.OS.Looper.MainLooper.Post(() =>
                        {
                            if (_pendingTap != tap)
                                return;
                            _pendingTap = null;
                            if (SingleTapConfirmed != null)
                                SingleTapConfirmed(this, new SingleTapConfirmedEventArgs(true, tap));
                            else
                                (_listener as IOnDoubleTapListener)?.OnSingleTapConfirmed(tap);
                        }, DoubleTapTimeout);
                    }
                    _down = null;
                    _generation++;
                    break;
                case MotionEventActions.Cancel:
                    _down = null;
                    _pendingTap = null;
                    _generation++;
                    break;
            }
            return handled;
        }

        public interface IOnGestureListener
        {
            bool OnDown(MotionEvent e);

            void OnLongPress(MotionEvent e);

            bool OnSingleTapUp(MotionEvent e);

            bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY);
        }

        public interface IOnDoubleTapListener
        {
            bool OnSingleTapConfirmed(MotionEvent e);

            bool OnDoubleTap(MotionEvent e);
        }

        public class SimpleOnGestureListener : Java.Lang.Object, IOnGestureListener, IOnDoubleTapListener
        {
            public virtual bool OnDown(MotionEvent e) => false;

            public virtual void OnLongPress(MotionEvent e)
            {
            }

            public virtual bool OnSingleTapUp(MotionEvent e) => false;

            public virtual bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY) => false;

            public virtual bool OnSingleTapConfirmed(MotionEvent e) => false;

            public virtual bool OnDoubleTap(MotionEvent e) => false;
        }

        public class SingleTapConfirmedEventArgs : EventArgs
        {
            public SingleTapConfirmedEventArgs(bool handled, MotionEvent e)
            {
                Handled = handled;
                Event = e;
            }

            public bool Handled { get; set; }

            public MotionEvent Event { get; }
        }

        public class DoubleTapEventArgs : EventArgs
        {
            public DoubleTapEventArgs(bool handled, MotionEvent e)
            {
                Handled = handled;
                Event = e;
            }

            public bool Handled { get; set; }

            public MotionEvent Event { get; }
        }
    }

    public enum MeasureSpecMode
    {
        Unspecified = 0,
        Exactly = 0x40000000,
        AtMost = unchecked((int)0x80000000),
    }

    public static class MeasureSpec
    {
        public static int MakeMeasureSpec(int size, MeasureSpecMode mode) => (size & 0x3FFFFFFF) | (int)mode;

        public static int GetSize(int measureSpec) => measureSpec & 0x3FFFFFFF;

        public static MeasureSpecMode GetMode(int measureSpec) => (MeasureSpecMode)(measureSpec & unchecked((int)0xC0000000));
    }

    public enum FocusSearchDirection
    {
        Backward = 1,
        Forward = 2,
        Left = 17,
        Up = 33,
        Right = 66,
        Down = 130,
    }

    public enum Keycode
    {
        Back = 4,
        Enter = 66,
    }

    public enum KeyEventActions
    {
        Down = 0,
        Up = 1,
    }

    public class KeyEvent : Java.Lang.Object
    {
        public KeyEvent(KeyEventActions action, Keycode code)
        {
            Action = action;
            KeyCode = code;
        }

        public KeyEventActions Action { get; }

        public Keycode KeyCode { get; }
    }

    /// <summary>A view that a renderer draws into; nothing is drawn here.</summary>
    public class SurfaceView : View
    {
        public SurfaceView(Context context) : base(context)
        {
        }

        public SurfaceView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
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
            if (attrs.GetAttributeValue(AndroidNs.NamespaceName, "background") is string background)
                Background = background.StartsWith("@") ? ResourceTable.Drawable(ResourceTable.Reference(background)) : new ColorDrawable(ResourceTable.ParseColor(background));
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

        /// <summary>The topmost view of the tree this view is in.</summary>
        public View RootView => Parent == null ? this : Parent.RootView;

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

        /// <summary>Where the last layout put the view, in its parent's coordinates.</summary>
        public int Left { get; private set; }

        public int Top { get; private set; }

        public int Right { get; private set; }

        public int Bottom { get; private set; }

        public int Width => Right - Left;

        public int Height => Bottom - Top;

        public int MinimumWidth { get; private set; }

        public int MinimumHeight { get; private set; }

        public Android.OS.Handler Handler { get; } = new Android.OS.Handler();

        public event EventHandler<TouchEventArgs> Touch;

        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e)
            {
                Handled = handled;
                Event = e;
            }

            public bool Handled { get; set; }

            public MotionEvent Event { get; }
        }

        /// <summary>
        /// The first call gives 0x00FFFFFE and each later call one less; Android counts up from 1
        /// instead.
        /// </summary>
        private static int _nextGeneratedId = 0x00FFFFFF;

        /// <summary>Ids above the resource ids' range, one a call.</summary>
        public static int GenerateViewId() => System.Threading.Interlocked.Decrement(ref _nextGeneratedId);

        public void SetMinimumWidth(int minWidth)
        {
            MinimumWidth = minWidth;
        }

        public void SetMinimumHeight(int minHeight)
        {
            MinimumHeight = minHeight;
        }

        /// <summary>Asks for a redraw; nothing is drawn here.</summary>
        public void Invalidate()
        {
        }

        /// <summary>The host lays the window out again after each command, so this asks for nothing more.</summary>
        public void RequestLayout()
        {
        }

        /// <summary>The Touch handlers first (a handler that leaves Handled set takes the touch), then OnTouchEvent.</summary>
        public virtual bool DispatchTouchEvent(MotionEvent e)
        {
            var touch = Touch;
            if (touch != null && Enabled)
            {
                var args = new TouchEventArgs(true, e);
                touch(this, args);
                if (args.Handled)
                    return true;
            }
            return OnTouchEvent(e);
        }

        public void Measure(int widthMeasureSpec, int heightMeasureSpec)
        {
            OnMeasure(widthMeasureSpec, heightMeasureSpec);
        }

        /// <summary>Puts the view at that place of its parent: OnSizeChanged when its size changed, then OnLayout.</summary>
        public void Layout(int l, int t, int r, int b)
        {
            int oldWidth = Width, oldHeight = Height;
            bool changed = l != Left || t != Top || r != Right || b != Bottom;
            Left = l;
            Top = t;
            Right = r;
            Bottom = b;
            if (Width != oldWidth || Height != oldHeight)
                OnSizeChanged(Width, Height, oldWidth, oldHeight);
            OnLayout(changed, l, t, r, b);
        }

        protected virtual void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
        }

        protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
        }

        public static int GetDefaultSize(int size, int measureSpec)
        {
            return MeasureSpec.GetMode(measureSpec) == MeasureSpecMode.Unspecified ? size : MeasureSpec.GetSize(measureSpec);
        }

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

        /// <summary>
        /// FindViewById(-1) finds the first view with no id here; Android returns null for that id.
        /// </summary>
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

        /// <summary>
        /// Nothing takes the focus here and FocusChange is never raised; true only says the view is
        /// focusable, without the visibility check Android makes.
        /// </summary>
        public bool RequestFocus() => Focusable || FocusableInTouchMode;

        public void ClearFocus()
        {
        }

        /// <summary>The window the view is in, while it is in one.</summary>
        public Android.OS.IBinder WindowToken => IsAttached ? Android.OS.Binder.Window : null;

        public event EventHandler<LongClickEventArgs> LongClick;

        /// <summary>Raised when the view gains or loses focus; nothing moves the focus here.</summary>
        public event EventHandler<FocusChangeEventArgs> FocusChange;

        public class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool hasFocus)
            {
                HasFocus = hasFocus;
            }

            public bool HasFocus { get; }
        }

        public class LongClickEventArgs : EventArgs
        {
            public LongClickEventArgs(bool handled)
            {
                Handled = handled;
            }

            public bool Handled { get; set; }
        }

        /// <summary>Calls the long-click listeners; true when one handled it.</summary>
        public bool PerformLongClick()
        {
            var args = new LongClickEventArgs(true);
            LongClick?.Invoke(this, args);
            return LongClick != null && args.Handled;
        }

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
            SetMeasuredDimension(GetDefaultSize(MinimumWidth, widthMeasureSpec), GetDefaultSize(MinimumHeight, heightMeasureSpec));
        }

        protected virtual void OnDraw(Canvas canvas)
        {
        }

        /// <summary>Draws the view and its children on the canvas (nothing reaches a screen here).</summary>
        public void Draw(Canvas canvas)
        {
            OnDraw(canvas);
            if (this is ViewGroup group)
            {
                foreach (var child in group.Children)
                {
                    if (child.Visibility == ViewStates.Visible && child.Width > 0 && child.Height > 0)
                        child.Draw(new Canvas(child.Width, child.Height));
                }
            }
        }

        private int _pressGeneration;
        private bool _longPressed;

        /// <summary>
        /// A view that takes clicks or long clicks takes the touch: held past the long-press
        /// timeout it is long-clicked, lifted before that it is clicked.
        /// </summary>
        public virtual bool OnTouchEvent(MotionEvent e)
        {
            // A disabled clickable view lets the touch through here, where Android takes it
            // without clicking. Moves are not tracked, so a press dragged off the view still
            // clicks when lifted, where Android cancels it.
            if (!Enabled || !(Clickable || Click != null || LongClick != null))
                return false;
            switch (e.Action)
            {
                case MotionEventActions.Down:
                    int generation = ++_pressGeneration;
                    _longPressed = false;
                    Android.OS.Looper.MainLooper.Post(() =>
                    {
                        if (generation == _pressGeneration)
                            _longPressed = PerformLongClick();
                    }, GestureDetector.LongPressTimeout);
                    break;
                case MotionEventActions.Up:
                    _pressGeneration++;
                    if (!_longPressed)
                        PerformClick();
                    break;
                case MotionEventActions.Cancel:
                    _pressGeneration++;
                    break;
            }
            return true;
        }

        protected virtual void OnFocusChanged(bool gainFocus, FocusSearchDirection direction, Rect previouslyFocusedRect)
        {
        }

        /// <summary>A key, before the keyboard (there is none here) sees it.</summary>
        public virtual bool OnKeyPreIme(Keycode keyCode, KeyEvent e) => false;

        protected virtual void OnFinishInflate()
        {
        }

        /// <summary>Nothing is drawn here, so the flag changes nothing.</summary>
        public void SetWillNotDraw(bool willNotDraw)
        {
        }

        protected virtual void OnAttachedToWindow()
        {
        }

        protected virtual void OnDetachedFromWindow()
        {
        }

        internal void FinishInflate() => OnFinishInflate();

        internal virtual void DispatchAttachedToWindow()
        {
            IsAttached = true;
            OnAttachedToWindow();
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

        public void AddView(View child, int index) => AddView(child, index, child.LayoutParameters);

        internal virtual void AddView(View child, int index, LayoutParams layoutParams)
        {
            if (layoutParams != null)
                child.LayoutParameters = layoutParams;
            // A child that already has a parent is added anyway and stays in the old parent's
            // list; Android throws instead.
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

        public void RemoveViewAt(int index) => RemoveView(_children[index]);

        public void RemoveAllViews()
        {
            foreach (var child in _children.ToArray())
                RemoveView(child);
        }

        public int IndexOfChild(View child) => _children.IndexOf(child);

        public virtual bool OnInterceptTouchEvent(MotionEvent ev) => false;

        private View _touchTarget;
        private bool _disallowIntercept;

        public void RequestDisallowInterceptTouchEvent(bool disallowIntercept)
        {
            _disallowIntercept = disallowIntercept;
            Parent?.RequestDisallowInterceptTouchEvent(disallowIntercept);
        }

        /// <summary>
        /// A press goes to the topmost visible child under it that takes it, and the rest of the
        /// gesture follows it there, unless OnInterceptTouchEvent takes the gesture; else this view
        /// handles it.
        /// </summary>
        public override bool DispatchTouchEvent(MotionEvent e)
        {
            if (e.Action == MotionEventActions.Down)
            {
                _touchTarget = null;
                _disallowIntercept = false;
            }
            bool intercepted = !_disallowIntercept && (e.Action == MotionEventActions.Down || _touchTarget != null) && OnInterceptTouchEvent(e);
            if (intercepted && _touchTarget != null)
            {
                _touchTarget.DispatchTouchEvent(MotionEvent.Obtain(e.DownTime, e.EventTime, MotionEventActions.Cancel, e.X - _touchTarget.Left, e.Y - _touchTarget.Top, 0));
                _touchTarget = null;
            }
            if (!intercepted && e.Action == MotionEventActions.Down)
            {
                foreach (var child in _children.AsEnumerable().Reverse())
                {
                    if (child.Visibility == ViewStates.Visible && e.X >= child.Left && e.X < child.Right && e.Y >= child.Top && e.Y < child.Bottom
                        && child.DispatchTouchEvent(e.Offset(child.Left, child.Top)))
                    {
                        _touchTarget = child;
                        return true;
                    }
                }
            }
            else if (!intercepted && _touchTarget != null)
            {
                var target = _touchTarget;
                if (e.Action == MotionEventActions.Up || e.Action == MotionEventActions.Cancel)
                    _touchTarget = null;
                return target.DispatchTouchEvent(e.Offset(target.Left, target.Top));
            }
            return base.DispatchTouchEvent(e);
        }

        internal IEnumerable<View> Children => _children.ToArray();

        /// <summary>A child asks that one of its views be brought into sight (nothing scrolls here).</summary>
        public virtual void RequestChildFocus(View child, View focused)
        {
        }

        /// <summary>The spec a child gets from its parent's spec, the parent's padding and the child's own size (Android's rule).</summary>
        public static int GetChildMeasureSpec(int spec, int padding, int childDimension)
        {
            var mode = MeasureSpec.GetMode(spec);
            int size = Math.Max(0, MeasureSpec.GetSize(spec) - padding);
            if (childDimension >= 0)
                return MeasureSpec.MakeMeasureSpec(childDimension, MeasureSpecMode.Exactly);
            if (mode == MeasureSpecMode.Unspecified)
                return MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
            return MeasureSpec.MakeMeasureSpec(size, childDimension == LayoutParams.MatchParent ? mode : MeasureSpecMode.AtMost);
        }

        internal static (int Left, int Top, int Right, int Bottom) Margins(View child) =>
            child.LayoutParameters is MarginLayoutParams m ? (m.LeftMargin, m.TopMargin, m.RightMargin, m.BottomMargin) : (0, 0, 0, 0);

        internal void MeasureChildWithMargins(View child, int widthMeasureSpec, int heightMeasureSpec)
        {
            var lp = child.LayoutParameters ?? new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
            var m = Margins(child);
            child.Measure(GetChildMeasureSpec(widthMeasureSpec, PaddingLeft + PaddingRight + m.Left + m.Right, lp.Width),
                GetChildMeasureSpec(heightMeasureSpec, PaddingTop + PaddingBottom + m.Top + m.Bottom, lp.Height));
        }

        /// <summary>As a FrameLayout: each child measured within the padding; wrapped, the largest child.</summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // Android's ViewGroup does not override OnMeasure and measures no children; here every
            // ViewGroup measures and lays out its children as a FrameLayout.
            int width = 0, height = 0;
            foreach (var child in _children.Where(c => c.Visibility != ViewStates.Gone))
            {
                MeasureChildWithMargins(child, widthMeasureSpec, heightMeasureSpec);
                var m = Margins(child);
                width = Math.Max(width, child.MeasuredWidth + m.Left + m.Right);
                height = Math.Max(height, child.MeasuredHeight + m.Top + m.Bottom);
            }
            SetMeasuredDimension(ResolveSize(Math.Max(width + PaddingLeft + PaddingRight, MinimumWidth), widthMeasureSpec),
                ResolveSize(Math.Max(height + PaddingTop + PaddingBottom, MinimumHeight), heightMeasureSpec));
        }

        /// <summary>As a FrameLayout: each child at the top left inside the padding, at its measured size.</summary>
        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            foreach (var child in _children.Where(c => c.Visibility != ViewStates.Gone))
            {
                var m = Margins(child);
                child.Layout(PaddingLeft + m.Left, PaddingTop + m.Top, PaddingLeft + m.Left + child.MeasuredWidth, PaddingTop + m.Top + child.MeasuredHeight);
            }
        }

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

        /// <summary>A layout given as XML rather than by its resource id.</summary>
        public View Inflate(System.Xml.XmlReader parser, ViewGroup root) => Inflate(XDocument.Load(parser).Root, root, root != null);

        /// <summary>
        /// Returns root when the layout is attached to it, else the layout's own root view.
        /// </summary>
        public View Inflate(int resource, ViewGroup root, bool attachToRoot) => Inflate(ResourceTable.Layout(resource).Root, root, attachToRoot);

        private View Inflate(XElement element, ViewGroup root, bool attachToRoot)
        {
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
                // These elements are skipped here; Android gives their parent the focus or the tag
                // they name.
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
            // Only the id and visibility of the include are applied; Android also applies its
            // layout_ attributes when it gives both layout_width and layout_height.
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
                var view = (View)constructor.Invoke(new object[] { _context, new XmlAttributeSet(element) });
                // Every view gets LinearLayout parameters from its own attributes, whatever its
                // parent, and the layout's root gets them even when no root is given; Android
                // builds them with the parent's GenerateLayoutParams and drops them for a root
                // inflated without one.
                view.LayoutParameters ??= LayoutParamsOf(new XmlAttributeSet(element));
                return view;
            }
            catch (TargetInvocationException e)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        /// <summary>
        /// android:layout_width, layout_height ("match_parent", "wrap_content" or a dimension),
        /// layout_weight and the layout_margin attributes; null when the element names no width.
        /// </summary>
        private ViewGroup.LayoutParams LayoutParamsOf(IAttributeSet attrs)
        {
            string Attr(string name) => attrs.GetAttributeValue(View.AndroidNs.NamespaceName, name) is string value ? ResourceTable.Resolve(value) : null;
            int Size(string value) => value switch
            {
                null => ViewGroup.LayoutParams.WrapContent,
                "match_parent" or "fill_parent" => ViewGroup.LayoutParams.MatchParent,
                "wrap_content" => ViewGroup.LayoutParams.WrapContent,
                _ => (int)Math.Round(ResourceTable.Dimension(value, _context.Resources.DisplayMetrics)),
            };
            int Margin(string side) => Attr("layout_margin" + side) is string value ? Size(value) : Attr("layout_margin") is string all ? Size(all) : 0;
            if (Attr("layout_width") == null && Attr("layout_height") == null)
                return null;
            var lp = new Android.Widget.LinearLayout.LayoutParams(Size(Attr("layout_width")), Size(Attr("layout_height")))
            {
                Weight = Attr("layout_weight") is string weight ? float.Parse(weight, System.Globalization.CultureInfo.InvariantCulture) : 0,
            };
            lp.SetMargins(Margin("Left") + Margin("Start"), Margin("Top"), Margin("Right") + Margin("End"), Margin("Bottom"));
            return lp;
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

    public interface IWindowManager
    {
        Display DefaultDisplay { get; }
    }

    /// <summary>The one screen (see DisplayMetrics for its size).</summary>
    public class Display : Java.Lang.Object
    {
        /// <summary>
        /// Leaves outMetrics as it was; Android fills it with the display's size and density.
        /// </summary>
        public void GetMetrics(Android.Util.DisplayMetrics outMetrics)
        {
        }

        public void GetRealMetrics(Android.Util.DisplayMetrics outMetrics)
        {
        }
    }

    public class WindowManagerLayoutParams : ViewGroup.LayoutParams
    {
        public WindowManagerLayoutParams() : base(MatchParent, MatchParent)
        {
        }

        public void CopyFrom(WindowManagerLayoutParams other)
        {
            Width = other.Width;
            Height = other.Height;
            Gravity = other.Gravity;
            Flags = other.Flags;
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

        public WindowManagerLayoutParams Attributes { get; set; } = new WindowManagerLayoutParams();

        public SoftInput SoftInputMode { get; private set; }

        public Drawable BackgroundDrawable { get; private set; }

        public void SetSoftInputMode(SoftInput mode)
        {
            SoftInputMode = mode;
        }

        /// <summary>
        /// Always true here, even after the content is set, where Android throws.
        /// </summary>
        public bool RequestFeature(WindowFeatures featureId) => true;

        public void SetBackgroundDrawable(Drawable drawable)
        {
            BackgroundDrawable = drawable;
        }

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

    /// <summary>An item of a menu.</summary>
    public interface IMenuItem
    {
        int ItemId { get; }
    }
}

namespace Android.Views.InputMethods
{
    public enum ImeAction
    {
        None = 1,
        Go = 2,
        Search = 3,
        Send = 4,
        Next = 5,
        Done = 6,
    }

    [Flags]
    public enum ShowFlags
    {
        Implicit = 1,
        Forced = 2,
    }

    [Flags]
    public enum HideSoftInputFlags
    {
        None = 0,
        ImplicitOnly = 1,
        NotAlways = 2,
    }

    /// <summary>There is no soft keyboard here, so none is shown or hidden.</summary>
    public class InputMethodManager : Java.Lang.Object
    {
        internal InputMethodManager()
        {
        }

        public bool ShowSoftInput(View view, ShowFlags flags) => false;

        public void ToggleSoftInput(ShowFlags showFlags, HideSoftInputFlags hideFlags)
        {
        }

        public bool HideSoftInputFromWindow(Android.OS.IBinder windowToken, HideSoftInputFlags flags) => false;

        public void HideSoftInputFromInputMethod(Android.OS.IBinder token, HideSoftInputFlags flags)
        {
        }
    }
}

namespace Android.InputMethodServices
{
    using Android.Content;
    using Android.Graphics;
    using Android.Util;
    using Android.Views;

    /// <summary>A keyboard's keys as its XML lays them out; nothing reads them here.</summary>
    public class Keyboard : Java.Lang.Object
    {
        public Keyboard(Context context, int xmlLayoutResId)
        {
        }
    }

    /// <summary>An on-screen keyboard's view; there is no keyboard to show here, so it holds nothing.</summary>
    public class KeyboardView : View
    {
        public KeyboardView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public new virtual void OnDraw(Canvas canvas)
        {
        }
    }
}
