/*
 * A composite toggle that inflates its own layout around a single TextView and paints it as
 * checked or unchecked. The label is read from the tvb_btnLabel attribute in the constructor. The
 * label, the current checked state and the click forwarding are applied once OnFinishInflate has
 * found the TextView. Clicks only raise Click with this control as sender; nothing here flips
 * Checked, so a handler has to set it.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using PritaRen.UI;
using System;

namespace PritaRen.UI.Views
{
	[Register("com.pritarenus.lorsavel.TestValueToggleButton")]
	class TestValueToggleButton : LinearLayout
	{
        public event EventHandler Click;

        private string _labelText;
		private TextView _button;
		private bool _isChecked;

		public string Text
		{
			get => _labelText;
			set
			{
				_labelText = value;
                // Only valid after OnFinishInflate, which assigns _button.
                _button.Text = _labelText;
			}
		}

		public bool Checked
		{
			get => _isChecked;
			set => SetChecked(value);
		}

		public TestValueToggleButton(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			var arr = context.ObtainStyledAttributes(attrs, Resource.Styleable.TestValueToggleButton, 0, 0);
			_labelText = arr.GetString(Resource.Styleable.TestValueToggleButton_tvb_btnLabel);
			arr.Recycle();

			InflateViews(context);
		}

		protected override void OnFinishInflate()
		{
			base.OnFinishInflate();

			FindControls();
			SetChecked(_isChecked);
            RegisterEventHandlers();
        }
		
		private void FindControls()
		{
			_button = FindViewById<TextView>(Resource.Id.SwitchPosToggleButton);
			_button.Text = _labelText;
		}

		private void RegisterEventHandlers()
		{
			_button.Click += (sender, args) =>
			{
				Click?.Invoke(this, EventArgs.Empty);
            };
		}

		private void SetChecked(bool bIsChecked)
		{
			this._isChecked = bIsChecked;

			// Checked shows a burnt-orange fill with white text; unchecked shows a grey bordered
			// box with burnt-orange text.
			int backgroundId = (_isChecked) ? Resource.Color.BurntOrange : Resource.Drawable.border_box_grey;
			_button.SetBackgroundResource(backgroundId);

			int textColorId = (_isChecked) ? Resource.Color.White : Resource.Color.BurntOrange;
			var color = new Color(ContextCompat.GetColor(Context, textColorId));
			_button.SetTextColor(color);
		}

		private void InflateViews(Context context)
		{
			var inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
			inflater.Inflate(Resource.Layout.TestValueToggleButton, this);
		}

	}
}
