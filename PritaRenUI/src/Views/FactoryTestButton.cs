/*
 * A compound view that wraps a TestValueToggleButton and an indicator view inflated from a layout,
 * with the button label taken from the ftbLabel attribute. The checked state is kept in a field
 * and pushed to the button once the button has been found. A Checked value set before inflation
 * finishes is therefore applied in OnFinishInflate. Taps on the inner button are raised again
 * through this view's Click event, and Highlighted shows or hides the indicator through a post to
 * the application's synchronization context.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Provider;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace PritaRen.UI.Views
{
    internal class FactoryTestButton : LinearLayout
    {
        private string _labelText;
        private TestValueToggleButton _button;
        private View _activeIndicator;
        private bool _isChecked;
        private bool _isHighlighted;
        /// <summary>
        /// Subscribers receive taps from the inner toggle button, raised with this view as sender
        /// and empty args.
        /// </summary>
        public event EventHandler Click;

        public string Text
        {
            get => _labelText;
            set
            {
                _labelText = value;
                _button.Text = _labelText;
            }
        }

        public bool Checked
        {
            get => _isChecked;
            set => SetChecked(value);
        }

        public bool Highlighted
        {
            get => _isHighlighted;
            set
            {
                _isHighlighted = value;
                SetIndicatorVisible(_isHighlighted);
            }
        }

        public FactoryTestButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Android.Content.Res.TypedArray attributes = context.ObtainStyledAttributes(attrs, Resource.Styleable.FactoryTestButton, 0, 0);
            _labelText = attributes.GetString(Resource.Styleable.FactoryTestButton_ftbLabel);
            attributes.Recycle();
            InflateViews(context);
        }

        protected override void OnFinishInflate()
        {
            base.OnFinishInflate();
            FindControls();
            // Re-applies any Checked value stored before the button existed, then wires the click
            // forwarding.
            SetChecked(_isChecked);
            RegisterEventHandlers();
        }

        /// <summary>
        ///  Capture references to controls in the underlying Toggle button view
        /// </summary>
        private void FindControls()
        {
            _button = FindViewById<TestValueToggleButton>(Resource.Id.toggleButton);
            _button.Text = _labelText;
            _activeIndicator = FindViewById<View>(Resource.Id.ActiveIndicator);
        }

        /// <summary>
        ///  Create handler to respond to UI events (click)
        /// </summary>
        private void RegisterEventHandlers()
        {
            _button.Click += delegate (object sender, EventArgs args)
            {
                Click?.Invoke(this, EventArgs.Empty);
            };
        }

        /// <summary>
        ///  Set button value
        /// </summary>
        /// <param name="bIsChecked">Checked state</param>
        private void SetChecked(bool bIsChecked)
        {
            _isChecked = bIsChecked;
            // Before FindControls runs the button is null, so only the field is set and
            // OnFinishInflate applies it later.
            if (_button != null)
            {
                _button.Checked = bIsChecked;
            }
        }

        private void InflateViews(Context context)
        {
            var inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
            inflater.Inflate(Resource.Layout.FactoryTestButton, this);
        }

        /// <summary>
        /// The change is posted to Application.SynchronizationContext, so callers on any thread can
        /// use it, but the visibility updates only after the posted callback runs. Invisible still
        /// keeps the indicator's space in the layout.
        /// </summary>
        public void SetIndicatorVisible(bool visible) => Android.App.Application.SynchronizationContext.Post(_ => { _activeIndicator.Visibility = visible ? ViewStates.Visible : ViewStates.Invisible; }, null);
    }
}
