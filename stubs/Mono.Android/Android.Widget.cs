// Stand-in for the Android host (Mono.Android): Android.Widget.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public enum Orientation
    {
        Horizontal = 0,
        Vertical = 1,
    }

    public class TextView : View
    {
        private string _text = "";
        private IInputFilter[] _filters = new IInputFilter[0];

        public TextView(Context context) : base(context)
        {
        }

        /// <summary>Takes android:text (plain or "@string/name") and android:maxLength from a layout.</summary>
        public TextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            if (attrs?.GetAttributeValue(AndroidNs.NamespaceName, "text") is string text)
                _text = ResourceTable.Resolve(text);
            if (attrs?.GetAttributeValue(AndroidNs.NamespaceName, "maxLength") is string maxLength)
                _filters = new IInputFilter[] { new InputFilterLengthFilter(int.Parse(ResourceTable.Resolve(maxLength))) };
        }

        /// <summary>A style's attributes are not read: as the two-argument constructor.</summary>
        public TextView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context, attrs)
        {
        }

        /// <summary>Setting the text runs it through the filters, then fires TextChanged.</summary>
        public string Text
        {
            get => _text;
            set
            {
                var text = value ?? "";
                foreach (var filter in _filters)
                {
                    var replaced = filter.FilterFormatted(new Java.Lang.String(text), 0, text.Length, new SpannedString(""), 0, 0);
                    if (replaced != null)
                        text = replaced.ToString();
                }
                int before = _text.Length;
                _text = text;
                TextChanged?.Invoke(this, new TextChangedEventArgs(text, 0, before, text.Length));
                AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs());
            }
        }

        public event EventHandler<TextChangedEventArgs> TextChanged;

        public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;

        /// <summary>Wrapped, as wide as its longest line at half the text size a character, a line 1.2 text sizes high.</summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            float size = TextSize > 0 ? TextSize : 14;
            var lines = _text.Split('\n');
            SetMeasuredDimension(ResolveSize((int)Math.Ceiling(lines.Max(l => l.Length) * size / 2) + PaddingLeft + PaddingRight, widthMeasureSpec),
                ResolveSize((int)Math.Ceiling(lines.Length * size * 1.2f) + PaddingTop + PaddingBottom, heightMeasureSpec));
        }

        internal Color TextColor { get; private set; }

        public float TextSize { get; set; }

        public GravityFlags Gravity { get; set; }

        public InputTypes InputType { get; set; }

        public IKeyListener KeyListener { get; set; }

        internal TypefaceStyle TypefaceStyle { get; private set; }

        public Typeface Typeface { get; private set; } = Typeface.Default;

        /// <summary>The text is shown in capitals.</summary>
        internal bool AllCaps { get; private set; }

        /// <summary>The exact width in pixels that SetWidth gave, or 0.</summary>
        internal int FixedWidth { get; private set; }

        public void SetTextColor(Color color)
        {
            TextColor = color;
        }

        public void SetTypeface(Typeface tf, TypefaceStyle style)
        {
            TypefaceStyle = style;
            Typeface = Typeface.Create(tf ?? Typeface.Default, style);
        }

        public void SetTextSize(ComplexUnitType unit, float size)
        {
            TextSize = TypedValue.ApplyDimension(unit, size, Resources.DisplayMetrics);
        }

        public void SetAllCaps(bool allCaps)
        {
            AllCaps = allCaps;
        }

        /// <summary>
        /// Only records the width, which OnMeasure here never reads, unlike Android, where the view
        /// becomes exactly that many pixels wide.
        /// </summary>
        public void SetWidth(int pixels)
        {
            FixedWidth = pixels;
        }

        public void SetFilters(IInputFilter[] filters)
        {
            _filters = filters ?? new IInputFilter[0];
        }

        public void SetCompoundDrawablesWithIntrinsicBounds(int left, int top, int right, int bottom)
        {
            CompoundDrawables = new[] { left, top, right, bottom };
        }

        public void SetCompoundDrawablesWithIntrinsicBounds(Drawable left, Drawable top, Drawable right, Drawable bottom)
        {
            CompoundDrawables = new[] { left?.ResourceId ?? 0, top?.ResourceId ?? 0, right?.ResourceId ?? 0, bottom?.ResourceId ?? 0 };
        }

        public enum BufferType
        {
            Normal,
            Spannable,
            Editable,
        }

        public void SetText(string text, BufferType type)
        {
            Text = text;
        }

        public void SetText(int resid)
        {
            Text = Resources.GetString(resid);
        }

        public void SetText(int resid, BufferType type)
        {
            Text = Resources.GetString(resid);
        }

        /// <summary>The drawable resources beside the text: left, top, right, bottom (0 for none).</summary>
        internal int[] CompoundDrawables { get; private set; } = new int[4];

        private IOnEditorActionListener _editorActionListener;

        public interface IOnEditorActionListener
        {
            bool OnEditorAction(TextView v, Android.Views.InputMethods.ImeAction actionId, KeyEvent e);
        }

        public void SetOnEditorActionListener(IOnEditorActionListener listener)
        {
            _editorActionListener = listener;
        }

        /// <summary>The keyboard's action key was pressed: the listener, then the EditorAction handlers hear of it.</summary>
        public virtual void OnEditorAction(Android.Views.InputMethods.ImeAction actionCode)
        {
            _editorActionListener?.OnEditorAction(this, actionCode, null);
            EditorAction?.Invoke(this, new EditorActionEventArgs(true, this, actionCode, null));
        }

        public event EventHandler<EditorActionEventArgs> EditorAction;

        public class EditorActionEventArgs : EventArgs
        {
            public EditorActionEventArgs(bool handled, TextView v, Android.Views.InputMethods.ImeAction actionId, KeyEvent e)
            {
                Handled = handled;
                ActionId = actionId;
                Event = e;
            }

            public Android.Views.InputMethods.ImeAction ActionId { get; }

            public KeyEvent Event { get; }

            public bool Handled { get; set; }
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : this(context, null)
        {
        }

        public EditText(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Focusable = true;
            FocusableInTouchMode = true;
        }

        public EditText(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs)
        {
        }

        public EditText(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context, attrs)
        {
        }

        public int SelectionStart { get; private set; }

        /// <summary>
        /// Any index is taken without a check, unlike Android, which throws when the index lies
        /// beyond the text.
        /// </summary>
        public void SetSelection(int index)
        {
            SelectionStart = index;
        }
    }

    /// <summary>Has a plain background of its own unless its layout gives one.</summary>
    public class Button : TextView
    {
        public Button(Context context) : this(context, null)
        {
        }

        public Button(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Background ??= new Drawable(0, -1, -1);
        }

        /// <summary>A button of that style; styles are not applied here.</summary>
        public Button(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context, attrs)
        {
        }
    }

    public class CompoundButton : Button
    {
        private bool _checked;

        /// <summary>Takes android:checked from a layout.</summary>
        public CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            if (attrs?.GetAttributeValue(AndroidNs.NamespaceName, "checked") is string isChecked)
                _checked = bool.Parse(ResourceTable.Resolve(isChecked));
        }

        /// <summary>Setting a new state fires CheckedChange.</summary>
        public bool Checked
        {
            get => _checked;
            set
            {
                if (_checked == value)
                    return;
                _checked = value;
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
                if (value && this is RadioButton && Parent is RadioGroup group)
                    group.Check(Id);
            }
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public virtual void Toggle()
        {
            Checked = !Checked;
        }

        /// <summary>A click toggles the state, then calls the click listeners.</summary>
        public override bool PerformClick()
        {
            Toggle();
            return base.PerformClick();
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked)
            {
                IsChecked = isChecked;
            }

            public bool IsChecked { get; }
        }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class Switch : CompoundButton
    {
        public Switch(Context context) : this(context, null)
        {
        }

        public Switch(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>The texts shown on the thumb when on and when off.</summary>
        public string TextOn { get; set; }

        public string TextOff { get; set; }

        /// <summary>The style resource of the thumb's text, and the drawables of thumb and track.</summary>
        internal int SwitchTextAppearance { get; private set; }

        internal int ThumbResource { get; private set; }

        internal int TrackResource { get; private set; }

        public void SetSwitchTextAppearance(Context context, int resid)
        {
            SwitchTextAppearance = resid;
        }

        public void SetThumbResource(int resId)
        {
            ThumbResource = resId;
        }

        public void SetTrackResource(int resId)
        {
            TrackResource = resId;
        }
    }

    public class RadioButton : CompoundButton
    {
        public RadioButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>A radio button is checked by a click but never unchecked by one.</summary>
        public override void Toggle()
        {
            if (!Checked)
                Checked = true;
        }
    }

    /// <summary>Lays its children out in a row or a column; the space left over goes to the children with a weight, in proportion.</summary>
    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context)
        {
        }

        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            if (attrs?.GetAttributeValue(AndroidNs.NamespaceName, "orientation") is string orientation)
                Orientation = Enum.Parse<Orientation>(orientation, true);
        }

        public Orientation Orientation { get; set; } = Orientation.Horizontal;

        public GravityFlags Gravity { get; private set; }

        public void SetGravity(GravityFlags gravity)
        {
            Gravity = gravity;
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            bool vertical = Orientation == Orientation.Vertical;
            int mainSpec = vertical ? heightMeasureSpec : widthMeasureSpec;
            int crossSpec = vertical ? widthMeasureSpec : heightMeasureSpec;
            int mainPadding = vertical ? PaddingTop + PaddingBottom : PaddingLeft + PaddingRight;
            int crossPadding = vertical ? PaddingLeft + PaddingRight : PaddingTop + PaddingBottom;
            var children = Children.Where(c => c.Visibility != ViewStates.Gone).ToList();
            float totalWeight = 0;
            int used = 0, cross = 0;
            foreach (var child in children)
            {
                var lp = child.LayoutParameters as LayoutParams;
                var m = Margins(child);
                int mainMargins = vertical ? m.Top + m.Bottom : m.Left + m.Right;
                int crossMargins = vertical ? m.Left + m.Right : m.Top + m.Bottom;
                totalWeight += lp?.Weight ?? 0;
                if (lp != null && lp.Weight > 0 && (vertical ? lp.Height : lp.Width) == 0)
                {
                    used += mainMargins;
                    continue;
                }
                int mainSize = vertical ? (child.LayoutParameters?.Height ?? ViewGroup.LayoutParams.WrapContent) : (child.LayoutParameters?.Width ?? ViewGroup.LayoutParams.WrapContent);
                int crossSize = vertical ? (child.LayoutParameters?.Width ?? ViewGroup.LayoutParams.WrapContent) : (child.LayoutParameters?.Height ?? ViewGroup.LayoutParams.WrapContent);
                int childMain = GetChildMeasureSpec(MeasureSpec.GetMode(mainSpec) == MeasureSpecMode.Unspecified ? mainSpec
                    : MeasureSpec.MakeMeasureSpec(Math.Max(0, MeasureSpec.GetSize(mainSpec) - used), MeasureSpec.GetMode(mainSpec)), mainPadding + mainMargins, mainSize);
                int childCross = GetChildMeasureSpec(crossSpec, crossPadding + crossMargins, crossSize);
                if (vertical)
                    child.Measure(childCross, childMain);
                else
                    child.Measure(childMain, childCross);
                used += (vertical ? child.MeasuredHeight : child.MeasuredWidth) + mainMargins;
                cross = Math.Max(cross, (vertical ? child.MeasuredWidth : child.MeasuredHeight) + crossMargins);
            }
            int mainTotal = ResolveSize(used + mainPadding, mainSpec);
            int left = Math.Max(0, mainTotal - mainPadding - used);
            if (totalWeight > 0)
            {
                foreach (var child in children)
                {
                    if (!(child.LayoutParameters is LayoutParams lp) || lp.Weight <= 0)
                        continue;
                    var m = Margins(child);
                    int share = (int)(left * lp.Weight / totalWeight) + (vertical ? (lp.Height > 0 ? child.MeasuredHeight : 0) : (lp.Width > 0 ? child.MeasuredWidth : 0));
                    int childMain = MeasureSpec.MakeMeasureSpec(share, MeasureSpecMode.Exactly);
                    int childCross = GetChildMeasureSpec(crossSpec, crossPadding + (vertical ? m.Left + m.Right : m.Top + m.Bottom), vertical ? lp.Width : lp.Height);
                    if (vertical)
                        child.Measure(childCross, childMain);
                    else
                        child.Measure(childMain, childCross);
                    cross = Math.Max(cross, (vertical ? child.MeasuredWidth + m.Left + m.Right : child.MeasuredHeight + m.Top + m.Bottom));
                }
            }
            int crossTotal = ResolveSize(cross + crossPadding, crossSpec);
            if (vertical)
                SetMeasuredDimension(crossTotal, totalWeight > 0 && MeasureSpec.GetMode(mainSpec) != MeasureSpecMode.Unspecified ? MeasureSpec.GetSize(mainSpec) : mainTotal);
            else
                SetMeasuredDimension(totalWeight > 0 && MeasureSpec.GetMode(mainSpec) != MeasureSpecMode.Unspecified ? MeasureSpec.GetSize(mainSpec) : mainTotal, crossTotal);
        }

        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            bool vertical = Orientation == Orientation.Vertical;
            int position = vertical ? PaddingTop : PaddingLeft;
            foreach (var child in Children.Where(c => c.Visibility != ViewStates.Gone))
            {
                var m = Margins(child);
                if (vertical)
                {
                    position += m.Top;
                    child.Layout(PaddingLeft + m.Left, position, PaddingLeft + m.Left + child.MeasuredWidth, position + child.MeasuredHeight);
                    position += child.MeasuredHeight + m.Bottom;
                }
                else
                {
                    position += m.Left;
                    child.Layout(position, PaddingTop + m.Top, position + child.MeasuredWidth, PaddingTop + m.Top + child.MeasuredHeight);
                    position += child.MeasuredWidth + m.Right;
                }
            }
        }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            public LayoutParams(int width, int height, float weight) : base(width, height)
            {
                Weight = weight;
            }

            /// <summary>A copy of the source's size, margins and weight.</summary>
            public LayoutParams(ViewGroup.LayoutParams source) : base(source.Width, source.Height)
            {
                if (source is MarginLayoutParams margins)
                    SetMargins(margins.LeftMargin, margins.TopMargin, margins.RightMargin, margins.BottomMargin);
                if (source is LayoutParams linear)
                {
                    Weight = linear.Weight;
                    Gravity = linear.Gravity;
                }
            }

            public GravityFlags Gravity { get; set; }

            public float Weight { get; set; }
        }
    }

    /// <summary>Holds one checked radio button among its children.</summary>
    public class RadioGroup : LinearLayout
    {
        public RadioGroup(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public int CheckedRadioButtonId { get; private set; } = -1;

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        /// <summary>Checks the child with this id, unchecks the one before, and fires CheckedChange.</summary>
        public void Check(int id)
        {
            if (id == CheckedRadioButtonId)
                return;
            int previous = CheckedRadioButtonId;
            CheckedRadioButtonId = id;
            if (previous != -1 && FindViewById<View>(previous) is RadioButton old)
                old.Checked = false;
            if (id != -1 && FindViewById<View>(id) is RadioButton button)
                button.Checked = true;
            CheckedChange?.Invoke(this, new CheckedChangeEventArgs(id));
        }

        internal override void AddView(View child, int index, ViewGroup.LayoutParams layoutParams)
        {
            base.AddView(child, index, layoutParams);
            if (child is RadioButton button && button.Checked)
                Check(button.Id);
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(int checkedId)
            {
                CheckedId = checkedId;
            }

            public int CheckedId { get; }
        }
    }

    public enum LayoutRules
    {
        Below = 3,
        AlignParentLeft = 9,
        AlignParentTop = 10,
        AlignParentRight = 11,
        AlignParentBottom = 12,
        CenterInParent = 13,
        CenterHorizontal = 14,
        CenterVertical = 15,
    }

    /// <summary>Keeps its children's rules; lays them out as a FrameLayout does.</summary>
    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context)
        {
        }

        public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            internal HashSet<LayoutRules> Rules { get; } = new HashSet<LayoutRules>();

            /// <summary>The view each rule that names one is relative to (Below: the view above).</summary>
            internal Dictionary<LayoutRules, int> RuleAnchors { get; } = new Dictionary<LayoutRules, int>();

            public void AddRule(LayoutRules verb)
            {
                Rules.Add(verb);
            }

            public void AddRule(LayoutRules verb, int subject)
            {
                Rules.Add(verb);
                RuleAnchors[verb] = subject;
            }
        }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context)
        {
        }

        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }
        }
    }

    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>How far the child is scrolled up, 0 to its height beyond the view's.</summary>
        public int ScrollY { get; private set; }

        /// <summary>
        /// The scroll happens at once and dx is ignored, unlike Android, which animates it.
        /// </summary>
        public void SmoothScrollBy(int dx, int dy)
        {
            int range = ChildCount > 0 ? Math.Max(0, GetChildAt(0).MeasuredHeight - MeasuredHeight) : 0;
            ScrollY = Math.Clamp(ScrollY + dy, 0, range);
        }

        /// <summary>Its child as tall as it wants to be: the rest scrolls.</summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            base.OnMeasure(widthMeasureSpec, MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));
            SetMeasuredDimension(MeasuredWidth, ResolveSize(MeasuredHeight, heightMeasureSpec));
        }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context)
        {
        }

        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            if (attrs?.GetAttributeValue(AndroidNs.NamespaceName, "src") is string src && ResourceTable.Reference(src) is int id && id != 0)
                SetImageResource(id);
        }

        public enum ScaleType
        {
            Matrix,
            FitXy,
            FitStart,
            FitCenter,
            FitEnd,
            Center,
            CenterCrop,
            CenterInside,
        }

        public Drawable Drawable { get; private set; }

        /// <summary>The URI last shown (null when the image came from elsewhere).</summary>
        internal Android.Net.Uri ImageUri { get; private set; }

        internal ScaleType ImageScaleType { get; private set; } = ScaleType.FitCenter;

        public void SetImageResource(int resId)
        {
            ImageUri = null;
            Drawable = resId == 0 ? null : ResourceTable.Drawable(resId);
        }

        public void SetImageDrawable(Drawable drawable)
        {
            ImageUri = null;
            Drawable = drawable;
        }

        /// <summary>An android.resource URI shows that drawable; another URI, the file it names (no image is decoded here).</summary>
        public void SetImageURI(Android.Net.Uri uri)
        {
            Drawable = uri?.Scheme == "android.resource" && int.TryParse(uri.LastPathSegment, out var id) ? ResourceTable.Drawable(id)
                : uri == null ? null : new Drawable(0, -1, -1);
            ImageUri = uri;
        }

        /// <summary>The colour the image is tinted with, or null.</summary>
        public Color? ColorFilter { get; private set; }

        public void SetColorFilter(Color color) => ColorFilter = color;

        public void SetScaleType(ScaleType scaleType)
        {
            ImageScaleType = scaleType;
        }
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class ProgressBar : View
    {
        private int _progress;

        /// <summary>Takes android:max and android:progress from a layout.</summary>
        public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            if (attrs?.GetAttributeValue(AndroidNs.NamespaceName, "max") is string max)
                Max = int.Parse(ResourceTable.Resolve(max));
            if (attrs?.GetAttributeValue(AndroidNs.NamespaceName, "progress") is string progress)
                Progress = int.Parse(ResourceTable.Resolve(progress));
        }

        /// <summary>
        /// Lowering Max leaves Progress as it is in this stub, unlike Android, which brings
        /// Progress down to the new Max.
        /// </summary>
        public int Max { get; set; } = 100;

        /// <summary>Kept within 0..Max.</summary>
        public int Progress
        {
            get => _progress;
            set => SetProgress(value, false);
        }

        internal virtual void SetProgress(int progress, bool fromUser)
        {
            _progress = Math.Max(0, Math.Min(Max, progress));
        }
    }

    /// <summary>A finger on it sets the progress at its place along the bar.</summary>
    public class SeekBar : ProgressBar
    {
        public SeekBar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;

        internal override void SetProgress(int progress, bool fromUser)
        {
            int before = Progress;
            base.SetProgress(progress, fromUser);
            if (Progress != before)
                ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(this, Progress, fromUser));
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            if (!Enabled || Width <= 0)
                return false;
            SetProgress((int)Math.Round(Math.Clamp(e.GetX() / Width, 0, 1) * Max), true);
            return true;
        }

        public class ProgressChangedEventArgs : EventArgs
        {
            public ProgressChangedEventArgs(SeekBar seekBar, int progress, bool fromUser)
            {
                SeekBar = seekBar;
                Progress = progress;
                FromUser = fromUser;
            }

            public SeekBar SeekBar { get; }

            public int Progress { get; }

            public bool FromUser { get; }
        }
    }

    public interface IListAdapter
    {
        int Count { get; }

        View GetView(int position, View convertView, ViewGroup parent);

        long GetItemId(int position);
    }

    public interface ISpinnerAdapter : IListAdapter
    {
        View GetDropDownView(int position, View convertView, ViewGroup parent);
    }

    public abstract class BaseAdapter : Java.Lang.Object, ISpinnerAdapter
    {
        private readonly List<Action> _observers = new List<Action>();

        public abstract int Count { get; }

        public abstract Java.Lang.Object GetItem(int position);

        public abstract long GetItemId(int position);

        public abstract View GetView(int position, View convertView, ViewGroup parent);

        public virtual View GetDropDownView(int position, View convertView, ViewGroup parent) => GetView(position, convertView, parent);

        /// <summary>Tells the lists that show this adapter to rebuild their rows.</summary>
        public void NotifyDataSetChanged()
        {
            foreach (var observer in _observers.ToArray())
                observer();
        }

        internal void RegisterObserver(Action observer) => _observers.Add(observer);

        internal void UnregisterObserver(Action observer) => _observers.Remove(observer);
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }

        /// <summary>The item, wrapped in a Java object when it is not one.</summary>
        public override Java.Lang.Object GetItem(int position) => this[position] is var item && item is Java.Lang.Object java
            ? java
            : item == null ? null : new Java.Lang.Boxed(item);
    }

    public abstract class AdapterView : ViewGroup
    {
        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public event EventHandler<ItemClickEventArgs> ItemClick;

        public int SelectedItemPosition { get; private protected set; } = -1;

        /// <summary>The position of the item a row view (or a view in it) shows, or -1.</summary>
        public int GetPositionForView(View view)
        {
            while (view != null && view.Parent != this)
                view = view.Parent;
            return view == null ? -1 : IndexOfChild(view);
        }

        public virtual void SetSelection(int position)
        {
            SelectedItemPosition = position;
        }

        /// <summary>Calls the item click listeners; true when there was one.</summary>
        public bool PerformItemClick(View view, int position, long id)
        {
            var click = ItemClick;
            if (click == null)
                return false;
            click(this, new ItemClickEventArgs(this, view, position, id));
            return true;
        }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id)
            {
                Parent = parent;
                View = view;
                Position = position;
                Id = id;
            }

            public AdapterView Parent { get; }

            public View View { get; }

            public int Position { get; }

            public long Id { get; }
        }

        public class ItemSelectedEventArgs : ItemClickEventArgs
        {
            public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id) : base(parent, view, position, id)
            {
            }
        }
    }

    /// <summary>
    /// Items from a string array or a list, each shown in the item layout's TextView (the layout's
    /// root) by its ToString().
    /// </summary>
    public class ArrayAdapter : BaseAdapter
    {
        private readonly Context _context;
        private readonly int _resource;
        private int _dropDownResource;
        private protected readonly List<object> Items;

        public ArrayAdapter(Context context, int resource, System.Collections.IEnumerable objects)
        {
            _context = context;
            _resource = _dropDownResource = resource;
            Items = objects.Cast<object>().ToList();
        }

        public static ArrayAdapter CreateFromResource(Context context, int textArrayResId, int textViewResId) =>
            new ArrayAdapter(context, textViewResId, context.Resources.GetStringArray(textArrayResId));

        public void SetDropDownViewResource(int resource) => _dropDownResource = resource;

        public override int Count => Items.Count;

        public override Java.Lang.Object GetItem(int position) => Items[position] is Java.Lang.Object java ? java : new Java.Lang.Boxed(Items[position]);

        public override long GetItemId(int position) => position;

        public void Clear()
        {
            Items.Clear();
            NotifyDataSetChanged();
        }

        public override View GetView(int position, View convertView, ViewGroup parent) => Bind(_resource, position, convertView, parent);

        public override View GetDropDownView(int position, View convertView, ViewGroup parent) => Bind(_dropDownResource, position, convertView, parent);

        private View Bind(int resource, int position, View convertView, ViewGroup parent)
        {
            var view = (TextView)(convertView ?? LayoutInflater.From(_context).Inflate(resource, parent, false));
            view.Text = Items[position]?.ToString();
            return view;
        }
    }

    public class ArrayAdapter<T> : ArrayAdapter
    {
        public ArrayAdapter(Context context, int resource, IList<T> objects) : base(context, resource, objects)
        {
        }

        public ArrayAdapter(Context context, int resource, T[] objects) : base(context, resource, objects)
        {
        }

        public void AddAll(ICollection<T> collection)
        {
            Items.AddRange(collection.Cast<object>());
            NotifyDataSetChanged();
        }
    }

    /// <summary>
    /// Shows the selected item's view. A new selection (the first item when an adapter is set) is
    /// reported to ItemSelected on the next turn of the main loop, as Android reports it after
    /// layout; the host picks an item by a tap with its position.
    /// </summary>
    public class Spinner : AdapterView
    {
        private ISpinnerAdapter _adapter;
        private int _reported = -1;

        public Spinner(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Clickable = true;
        }

        public event EventHandler<ItemSelectedEventArgs> ItemSelected;

        public ISpinnerAdapter Adapter
        {
            get => _adapter;
            set
            {
                (_adapter as BaseAdapter)?.UnregisterObserver(Refresh);
                _adapter = value;
                (_adapter as BaseAdapter)?.RegisterObserver(Refresh);
                _reported = -1;
                SelectedItemPosition = -1;
                Refresh();
            }
        }

        public Java.Lang.Object SelectedItem => SelectedItemPosition >= 0 ? (_adapter as BaseAdapter)?.GetItem(SelectedItemPosition) : null;

        public override void SetSelection(int position)
        {
            SelectedItemPosition = position;
            Refresh();
        }

        private void Refresh()
        {
            int count = _adapter?.Count ?? 0;
            if (SelectedItemPosition >= count || (SelectedItemPosition < 0 && count > 0))
                SelectedItemPosition = count > 0 ? 0 : -1;
            var old = ChildCount > 0 ? GetChildAt(0) : null;
            RemoveAllViews();
            if (SelectedItemPosition >= 0)
                AddView(_adapter.GetView(SelectedItemPosition, old, this), -1, null);
            Post(() =>
            {
                if (SelectedItemPosition == _reported || SelectedItemPosition < 0)
                    return;
                _reported = SelectedItemPosition;
                ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, ChildCount > 0 ? GetChildAt(0) : null, _reported, _adapter.GetItemId(_reported)));
            });
        }

    }

    /// <summary>A list whose rows are the adapter's views, one child per item (nothing scrolls here).</summary>
    public abstract class AbsListView : AdapterView
    {
        private IListAdapter _adapter;

        protected AbsListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public IListAdapter Adapter
        {
            get => _adapter;
            set
            {
                (_adapter as BaseAdapter)?.UnregisterObserver(Populate);
                _adapter = value;
                (_adapter as BaseAdapter)?.RegisterObserver(Populate);
                RemoveAllViews();
                Populate();
            }
        }

        private void Populate()
        {
            int count = _adapter?.Count ?? 0;
            var old = new List<View>();
            for (int i = 0; i < ChildCount; i++)
                old.Add(GetChildAt(i));
            RemoveAllViews();
            for (int position = 0; position < count; position++)
                AddView(_adapter.GetView(position, position < old.Count ? old[position] : null, this), -1, null);
        }

        public new class LayoutParams : ViewGroup.LayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }
        }
    }

    public enum ChoiceMode
    {
        None = 0,
        Single = 1,
        Multiple = 2,
    }

    public class ListView : AbsListView
    {
        public ChoiceMode ChoiceMode { get; set; }

        public Drawable Divider { get; set; }

        public int DividerHeight { get; set; }

        public ListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public enum StretchMode
    {
        NoStretch = 0,
        StretchSpacing = 1,
        StretchColumnWidth = 2,
    }

    public class GridView : AbsListView
    {
        public GridView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public int NumColumns { get; set; } = 1;

        public StretchMode StretchMode { get; set; } = StretchMode.StretchColumnWidth;

        internal int ColumnWidth { get; private set; }

        public void SetColumnWidth(int columnWidth)
        {
            ColumnWidth = columnWidth;
        }
    }

    /// <summary>Empty room in a layout.</summary>
    public class Space : View
    {
        public Space(Context context) : base(context)
        {
        }

        public Space(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public enum ToastLength
    {
        Short = 0,
        Long = 1,
    }

    /// <summary>A short message; shown ones are kept in ToastLog for the host to print.</summary>
    public class Toast : Java.Lang.Object
    {
        private readonly string _text;

        private Toast(string text)
        {
            _text = text;
        }

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);

        public static Toast MakeText(Context context, int resId, ToastLength duration) => new Toast(context.Resources.GetString(resId));

        public void Show()
        {
            ToastLog.Add(_text);
        }
    }

    /// <summary>The text of every toast shown, in order.</summary>
    public static class ToastLog
    {
        private static readonly List<string> _entries = new List<string>();

        public static IReadOnlyList<string> Entries
        {
            get
            {
                lock (_entries)
                    return _entries.ToArray();
            }
        }

        internal static void Add(string text)
        {
            lock (_entries)
                _entries.Add(text);
        }
    }

    /// <summary>
    /// A menu of a menu resource shown over the anchor view: shown, it is a dialog holding a row
    /// for each item (a TextView with the item's id and title); tapping a row reports the item to
    /// MenuItemClick and closes the menu.
    /// </summary>
    public class PopupMenu : Java.Lang.Object
    {
        private readonly Context _context;
        private readonly List<MenuItem> _items = new List<MenuItem>();
        private Android.App.Dialog _dialog;

        /// <summary>
        /// The anchor is not kept, so nothing in this stub places the menu by it, unlike Android.
        /// </summary>
        public PopupMenu(Context context, View anchor)
        {
            _context = context;
        }

        public event EventHandler<MenuItemClickEventArgs> MenuItemClick;

        /// <summary>Adds the items of the menu resource.</summary>
        public void Inflate(int menuRes)
        {
            var data = ResourceTable.File("menu", ResourceTable.EntryName(menuRes)) ?? throw new Resources.NotFoundException($"Menu resource ID #0x{menuRes:x}");
            using var stream = new System.IO.MemoryStream(data);
            foreach (var item in System.Xml.Linq.XDocument.Load(stream).Descendants("item"))
            {
                var id = (string)item.Attribute(View.AndroidNs + "id");
                var title = (string)item.Attribute(View.AndroidNs + "title");
                _items.Add(new MenuItem(id == null ? 0 : ResourceTable.Reference(id), ResourceTable.Resolve(title ?? "")));
            }
        }

        public void Show()
        {
            var rows = new LinearLayout(_context) { Orientation = Orientation.Vertical };
            foreach (var item in _items)
            {
                var row = new TextView(_context) { Id = item.ItemId, Text = item.Title };
                row.Click += (s, e) =>
                {
                    Dismiss();
                    MenuItemClick?.Invoke(this, new MenuItemClickEventArgs(item));
                };
                rows.AddView(row);
            }
            _dialog = new Android.App.Dialog(_context);
            _dialog.SetContentView(rows);
            _dialog.Show();
        }

        public void Dismiss()
        {
            _dialog?.Dismiss();
            _dialog = null;
        }

        private class MenuItem : Java.Lang.Object, IMenuItem
        {
            public MenuItem(int itemId, string title)
            {
                ItemId = itemId;
                Title = title;
            }

            public int ItemId { get; }

            public string Title { get; }
        }

        public class MenuItemClickEventArgs : EventArgs
        {
            public MenuItemClickEventArgs(IMenuItem item)
            {
                Item = item;
            }

            public IMenuItem Item { get; }

            public bool Handled { get; set; } = true;
        }
    }
}
