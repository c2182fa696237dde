/*
 * Draws a row of two or three overlapping tab shapes with dividers, labels and gradient bars above
 * and below, and selects a tab on single tap. The tab count comes from the tabsCount attribute.
 * OnDraw rebuilds the drawable list whenever its size differs from TabsCount. The selected tab is
 * tinted with the accent colour and the rest grey. TabLabels must be set before the first draw
 * with at least one entry per drawn tab, or GetLabelForTab throws.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using System;
using System.Collections.Generic;

namespace PritaRen.UI.Views
{
	public class TabControl : View
	{
		private const int _TEXT_BASELINE = 16;
		/// <summary>
		/// Each tab and divider is placed 26 px left of where the previous one ends, so neighbours
		/// overlap.
		/// </summary>
		private const int _OVERLAP = 26;
		private const int _GRADIENT_HEIGHT = 6;

		private Color _accentColor;
		private Color _defaultColor;
		private Paint _paint;
		private Drawable _divider;
		private Drawable _gradient;
		private List<Drawable> _tabs = new List<Drawable>();
		private int _selected = 0;

		private GestureDetector _touch;

		public TabControl(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			GetAttributeValues(context, attrs);
			SetupPaintObjects();
			SetupTapGestureDetector(context);
		}

		private void GetAttributeValues(Context context, IAttributeSet attrs)
		{
			TypedArray a = context.Theme.ObtainStyledAttributes(attrs, _Microsoft.Android.Resource.Designer.Resource.Styleable.TabControl, 0, 0);
			// Defaults to 2 when the attribute is absent.
			TabsCount = a.GetInt(_Microsoft.Android.Resource.Designer.Resource.Styleable.TabControl_tabsCount, 2);
			a.Recycle();
		}

		private void SetupPaintObjects()
		{
			_paint = new Paint
			{
				AntiAlias = true,
				Dither = true,
				TextSize = 19,
				TextAlign = Paint.Align.Center,
				Color = Color.White
			};

			_divider = Resources.GetDrawable(_Microsoft.Android.Resource.Designer.Resource.Drawable.WidgetTabsDivider, null);
			_gradient = Resources.GetDrawable(_Microsoft.Android.Resource.Designer.Resource.Drawable.SubheadingGradientBar, null);

			_accentColor = Context.GetPrimaryAccentColor();
			_defaultColor = Context.GetColorExt(_Microsoft.Android.Resource.Designer.Resource.Color.Grey90);
			SetupTabDrawables();
		}

		private void SetupTabDrawables()
		{
			if (_tabs.Count != TabsCount)
			{
				_tabs.Clear();
				// Any count other than 2 or 3 yields a single tab drawable.
				if (TabsCount == 2)
				{
					_tabs.Add(Resources.GetDrawable(_Microsoft.Android.Resource.Designer.Resource.Drawable.WidgetTabs2L, null));
					_tabs.Add(Resources.GetDrawable(_Microsoft.Android.Resource.Designer.Resource.Drawable.WidgetTabs2R, null));
				}
				else if (TabsCount == 3)
				{
					_tabs.Add(Resources.GetDrawable(_Microsoft.Android.Resource.Designer.Resource.Drawable.WidgetTabs3L, null));
					_tabs.Add(Resources.GetDrawable(_Microsoft.Android.Resource.Designer.Resource.Drawable.WidgetTabs3C, null));
					_tabs.Add(Resources.GetDrawable(_Microsoft.Android.Resource.Designer.Resource.Drawable.WidgetTabs3R, null));
				}
				else
				{
					// default
					_tabs.Add(Resources.GetDrawable(_Microsoft.Android.Resource.Designer.Resource.Drawable.WidgetTabs2L, null));
				}
			}
		}

		private void SetupTapGestureDetector(Context context)
		{
			_touch = new GestureDetector(context, new TouchListener()); // null data, will not start timer
			_touch.SingleTapConfirmed += OnSingleTap;
		}

		public int TabsCount
		{ get; set; }

		public string[] TabLabels
		{ get; set; }

		public int SelectedIndex
		{ 
			get
			{
				return _selected;
			}
			set
			{
				// Raises the event even when the value is unchanged, and does not check the index
				// against the tab count.
				_selected = value;
				SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
				PostInvalidate();
			}
		}

		public event EventHandler SelectedIndexChanged;

		protected override void OnDraw(Canvas canvas)
		{
			SetupTabDrawables();

			int leftEdge = 0;
			for (int i = 0; i < _tabs.Count; i++)
			{
				Drawable tab = _tabs[i];
				DrawTab(canvas, leftEdge, i, tab);
				DrawTabLabel(canvas, leftEdge, i, tab);
				// Example: with tabs 150 px wide and a 10 px divider, tab 0 starts at 0, the
				// divider at 124 and tab 1 at 108.
				leftEdge += tab.IntrinsicWidth - _OVERLAP;

				if (i + 1 < _tabs.Count)
				{ 
					_divider.SetBounds(leftEdge, _GRADIENT_HEIGHT, leftEdge + _divider.IntrinsicWidth, Height - _GRADIENT_HEIGHT);
					_divider.Draw(canvas);
					leftEdge += _divider.IntrinsicWidth - _OVERLAP;
				}
			}

			DrawGradients(canvas);
		}


		private void DrawTab(Canvas canvas, int leftEdge, int cnt, Drawable tab)
		{
			SetTabTint(cnt, tab);

			tab.SetBounds(leftEdge, _GRADIENT_HEIGHT, leftEdge + tab.IntrinsicWidth, Height - _GRADIENT_HEIGHT);
			tab.Draw(canvas);
		}

		private void SetTabTint(int cnt, Drawable tab)
		{
			if (cnt == SelectedIndex)
				tab.SetTint((int)_accentColor);
			else
				tab.SetTint((int)_defaultColor);
		}

		private void DrawTabLabel(Canvas canvas, int leftEdge, int cnt, Drawable tab)
		{
			int centerX = leftEdge + tab.IntrinsicWidth / 2;
			// The label baseline sits 22 px above the bottom: the 6 px gradient plus 16.
			int textY = Height - _TEXT_BASELINE - _GRADIENT_HEIGHT;

			string text = GetLabelForTab(cnt);
			canvas.DrawText(text, centerX, textY, _paint);
		}

		private string GetLabelForTab(int cnt)
		{
			if (TabLabels != null && TabLabels.Length > cnt)
				return TabLabels[cnt];

			throw new ArgumentException("No such label.");
		}

		private void DrawGradients(Canvas canvas)
		{
			_gradient.SetBounds(0, 0, Width, _GRADIENT_HEIGHT);
			_gradient.Draw(canvas);
			_gradient.SetBounds(0, Height - _GRADIENT_HEIGHT, Width, Height);
			// flip it - top-down is wrong 
			canvas.Save();
			// Rotating 180 degrees about (Width/2, Height-3), the center of the bottom strip,
			// mirrors the gradient within the same bounds.
			canvas.Rotate(180, Width / 2, Height - 3);
			_gradient.Draw(canvas);
			canvas.Restore();
		}

		public override bool OnTouchEvent(MotionEvent e)
		{
			// All touches go to the detector; the listener's OnDown returns true, which keeps it
			// tracking so single taps are reported.
			return _touch.OnTouchEvent(e);
		}

		private void OnSingleTap(object sender, GestureDetector.SingleTapConfirmedEventArgs e)
		{
			int px = (int)e.Event.GetX();
			// each tab will be pxPerTab pixels wide, so px/pxPerTab = item number
			int pxPerTab = Width / TabsCount;
			// Tap mapping assumes equal widths: Width 300 and 3 tabs give 100 px each, so a tap at
			// x 250 selects index 2.
			SelectedIndex = px / pxPerTab;
		}
	}
}
