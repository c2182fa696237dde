/*
 * A row that shows a file name beside a two-button toggle, where both buttons carry the same text
 * and UpdateVisibility shows only one of them. Tapping the visible checked button unchecks the row
 * and tapping the unchecked button checks it, and ButtonChecked is raised after either tap.
 */
using System;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace PritaRen.UI.Views
{
	internal class FileImportView : FrameLayout
	{
		private bool _isChecked;
		private View _view;
		private Button _checkedBtn;
		private Button _uncheckedBtn;

		public FileImportView(Context context, int selectButtonStringId, string fileName) : base(context)
		{
			_view = LayoutInflater.FromContext(context).Inflate(Resource.Layout.FileImportView, this, true);
			_view.SetBackgroundColor(context.GetColorExt(Resource.Color.Grey80));
			
			_checkedBtn = _view.FindViewById<Button>(Resource.Id.ModelImportButtonChecked);
			_uncheckedBtn = _view.FindViewById<Button>(Resource.Id.ModelImportButtonUnchecked);
			_checkedBtn.SetText(selectButtonStringId);
			_uncheckedBtn.SetText(selectButtonStringId);
			
			SetLayoutParameters();
			WireEvents(fileName);
		}

		public event EventHandler ButtonChecked;

		private void SetLayoutParameters()
		{
			// The layout fills the parent width and wraps the content height, with a 20-pixel
			// bottom margin between rows.
			LayoutParameters = new MarginLayoutParams(MarginLayoutParams.MatchParent,
				MarginLayoutParams.WrapContent){BottomMargin = 20};
		}

		private void WireEvents(string fileName)
		{
			// Each button switches to the opposite state, so the checked button's handler passes
			// false.
			_checkedBtn.Click += (s, e) => HandleButtonClick(false);
			_uncheckedBtn.Click += (s, e) => HandleButtonClick(true);
			_view.FindViewById<TextView>(Resource.Id.ModelBackupFileName).Text = fileName;
		}
		
		private void HandleButtonClick(bool isChecked)
		{
			_isChecked = isChecked;
			UpdateVisibility();
			// Raised for both directions, so handlers must read IsChecked to learn the new state.
			ButtonChecked?.Invoke(this, EventArgs.Empty);
		}
		
		private void UpdateVisibility()
		{
			if (_isChecked)
			{
				_checkedBtn.Visibility = ViewStates.Visible;
				_uncheckedBtn.Visibility = ViewStates.Gone;
			}
			else
			{
				_checkedBtn.Visibility = ViewStates.Gone;
				_uncheckedBtn.Visibility = ViewStates.Visible;
			}
		}

		public bool IsChecked
		{
			get { return _isChecked;} 
			// Setting the state in code updates the buttons but does not raise ButtonChecked.
			set { _isChecked = value; UpdateVisibility(); }
		}
	}
}
