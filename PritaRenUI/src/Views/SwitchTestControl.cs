/*
 * Shows a labelled row of up to six position buttons and an optional row of two touch buttons,
 * recording which switch positions have been seen. The constructor inflates the layout and reads
 * the attributes. OnFinishInflate then finds the buttons, hides positions beyond the configured
 * count and marks position 0. SetActiveButton and SetActiveTouch check the matching button and
 * move the highlight. Because nothing here unchecks a button, IsComplete becomes true once every
 * visible button has been active at least once.
 */
using Android.Content;
using Android.Content.Res;
using Android.Util;
using Android.Views;
using Android.Widget;
using PritaRen.Core.Models;
using System.Collections.Generic;
using System.Linq;

namespace PritaRen.UI.Views
{
	public class SwitchTestControl : LinearLayout
	{
		/// <summary>
		/// Indexed by position, in the same order as _pos2IdMap.
		/// </summary>
		private FactoryTestButton[] _positionToggleButtons;
		private FactoryTestButton[] _touchToggleButtons;
		private string _switchLabel = "Switch";
		private TextView _switchLabelTextView;
		/// <summary>
		/// -1 means the attribute was absent, which leaves all six position buttons as laid out.
		/// </summary>
		private int _numPos = -1;
		protected bool _showTouch = false;
		private LinearLayout _touchLayout;

		public string SwitchLabel
		{
			get { return _switchLabel; }
			set
			{
				_switchLabel = value;
				// Needs FindControls to have run; before OnFinishInflate the text view field is
				// null.
				_switchLabelTextView.Text = _switchLabel;
			}
		}

		/// <summary>
		/// Read from the swtId integer attribute, default 0, and cast to Trimmer.
		/// </summary>
		public Trimmer DevId
		{
			get;
			set;
		}

		public Trimmer TouchId
		{
			get;
			set;
		}

		/// <summary>
		/// Position last passed to SetActiveButton, or 0 when that position is unknown; it is -1
		/// only until OnFinishInflate.
		/// </summary>
		public int ActiveButton
		{ get; private set; } = -1;

		public SwitchTestControl(Context context, IAttributeSet attrs) :
			base(context, attrs)
		{
			InflateViews(context);
			GetLayoutAttributes(context, attrs);

		}

		private void InflateViews(Context context)
		{
			LayoutInflater li = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
			li.Inflate(_Microsoft.Android.Resource.Designer.Resource.Layout.SwitchTestControl, this);
		}

		protected override void OnFinishInflate()
		{
			// Runs after the constructor, so the attribute values read there are already
			// available.
			FindControls();

			if (_numPos >= 0)
				SetNumPositions(_numPos);
			// but always default to something

			SetActiveButton(0);
		}

		private void FindControls()
		{
			_switchLabelTextView = FindViewById<TextView>(_Microsoft.Android.Resource.Designer.Resource.Id.SwitchLabel);
			_switchLabelTextView.Text = _switchLabel;

			_positionToggleButtons = GetFactoryTestButtons();
			_touchToggleButtons = GetFactoryTouchButtons();

			// Buttons are disabled, so their checked and highlighted state changes only through
			// this class's methods.
			foreach (FactoryTestButton button in _positionToggleButtons)
				button.Enabled = false;

			foreach (FactoryTestButton button in _touchToggleButtons)
				button.Enabled = false;

			_touchLayout = FindViewById<LinearLayout>(_Microsoft.Android.Resource.Designer.Resource.Id.touchLayout);
			_touchLayout.Visibility = _showTouch ? ViewStates.Visible : ViewStates.Gone;
		}

		private void GetLayoutAttributes(Context context, IAttributeSet attrs)
		{
			TypedArray a = context.ObtainStyledAttributes(attrs,
				_Microsoft.Android.Resource.Designer.Resource.Styleable.SwitchTestControl);

			_switchLabel = a.GetString(_Microsoft.Android.Resource.Designer.Resource.Styleable.SwitchTestControl_swtLabel);
			if (string.IsNullOrEmpty(_switchLabel))
				_switchLabel = "Switch";
			_showTouch = a.GetBoolean(_Microsoft.Android.Resource.Designer.Resource.Styleable.SwitchTestControl_showTouch, false);
			DevId = (Trimmer)a.GetInteger(_Microsoft.Android.Resource.Designer.Resource.Styleable.SwitchTestControl_swtId, 0);
			_numPos = a.GetInteger(_Microsoft.Android.Resource.Designer.Resource.Styleable.SwitchTestControl_swtNumPos, -1);

			a.Recycle();
		}

		public void SetActiveButton(int pos)
		{
			int activeButton = pos;
			// Unknown positions, such as 7 or -1, fall back to position 0, which is then checked.
			if (!_pos2IdMap.ContainsKey(pos))
				activeButton = 0;

			ActiveButton = activeButton;

			int buttonToCheckID = _pos2IdMap[ActiveButton];
			foreach (FactoryTestButton button in _positionToggleButtons)
			{
				var selected = button.Id == buttonToCheckID;
				// Checked is only ever set, never cleared, while the highlight moves to the
				// selected button alone.
				if (selected)
					button.Checked = selected;
				button.Highlighted = selected;
			}
		}

		public void SetActiveTouch(int pos)
		{
			int activeButton = pos;
			if (!_touchPos2IdMap.ContainsKey(pos))
				activeButton = 0;

			// Works like SetActiveButton but for the two touch buttons, and the touch position is
			// not stored.
			int buttonToCheckId = _touchPos2IdMap[activeButton];
			foreach (FactoryTestButton button in _touchToggleButtons)
			{
				var selected = button.Id == buttonToCheckId;
				if (selected)
					button.Checked = selected;
				button.Highlighted = selected;
			}
		}

		public bool IsComplete()
		{
			bool res = true;
			foreach (FactoryTestButton t in _positionToggleButtons)
			{
				if (t.Visibility == ViewStates.Visible && !t.Checked)
				{
					res = false;
					break;
				}
			}

			foreach (FactoryTestButton t in _touchToggleButtons)
			{
				// Touch buttons count only while the touch row is visible.
				if (_touchLayout.Visibility == ViewStates.Visible && t.Visibility == ViewStates.Visible && !t.Checked)
				{
					res = false;
					break;
				}
			}
			return res;
		}

		public void SetNumPositions(int numPos)
		{
			// Shows the first numPos position buttons and hides the rest: 3 keeps SwitchValue0 to
			// SwitchValue2. A count above 6 throws KeyNotFoundException from the map lookup, and 0
			// hides all.
			int[] valid = new int[numPos];
			for (int i = 0; i < numPos; i++)
				valid[i] = _pos2IdMap[i];

			foreach (FactoryTestButton button in _positionToggleButtons)
			{
				if (valid.Contains(button.Id))
					button.Visibility = ViewStates.Visible;
				else
					button.Visibility = ViewStates.Gone;
			}
		}

		private FactoryTestButton[] GetFactoryTestButtons()
		{
			// This order fixes the index-to-button mapping of _positionToggleButtons.
			return new int[]
			{
				_Microsoft.Android.Resource.Designer.Resource.Id.SwitchValue0,
				_Microsoft.Android.Resource.Designer.Resource.Id.SwitchValue1,
				_Microsoft.Android.Resource.Designer.Resource.Id.SwitchValue2,
				_Microsoft.Android.Resource.Designer.Resource.Id.SwitchValue3,
				_Microsoft.Android.Resource.Designer.Resource.Id.SwitchValue4,
				_Microsoft.Android.Resource.Designer.Resource.Id.SwitchValue5
			}.Select(FindViewById<FactoryTestButton>)
			.ToArray();
		}

		private FactoryTestButton[] GetFactoryTouchButtons()
		{
			return new int[]
				{
					_Microsoft.Android.Resource.Designer.Resource.Id.TouchValue0,
					_Microsoft.Android.Resource.Designer.Resource.Id.TouchValue1
				}.Select(FindViewById<FactoryTestButton>)
				.ToArray();
		}

		/// <summary>
		/// Maps a position index to its button view id; shared by all instances.
		/// </summary>
		private static Dictionary<int, int> _pos2IdMap = new Dictionary<int, int>() {
			{ 0, _Microsoft.Android.Resource.Designer.Resource.Id.SwitchValue0 },
			{ 1, _Microsoft.Android.Resource.Designer.Resource.Id.SwitchValue1 },
			{ 2, _Microsoft.Android.Resource.Designer.Resource.Id.SwitchValue2 },
			{ 3, _Microsoft.Android.Resource.Designer.Resource.Id.SwitchValue3 },
			{ 4, _Microsoft.Android.Resource.Designer.Resource.Id.SwitchValue4 },
			{ 5, _Microsoft.Android.Resource.Designer.Resource.Id.SwitchValue5 }
		};

		private static Dictionary<int, int> _touchPos2IdMap = new Dictionary<int, int>() {
			{ 0, _Microsoft.Android.Resource.Designer.Resource.Id.TouchValue0 },
			{ 1, _Microsoft.Android.Resource.Designer.Resource.Id.TouchValue1 }
		};
	}
}
