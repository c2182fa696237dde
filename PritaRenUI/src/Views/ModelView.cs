/*
 * Shows one Model as a card: the constructor inflates a layout into this frame, fills in name,
 * sort number and thumbnail, and sets the equipped and warning state. Button clicks are re-raised
 * as this view's own events with the view as sender, so handlers can tell which card was used.
 * IsEquipped swaps between the activate button and the equipped badge each time it is set.
 * SetSortOrder and ToggleSortArrows update the order number and arrows when the list changes.
 */
using System;
using System.Runtime.CompilerServices;
using Android.Content;
using Android.Views;
using Android.Widget;
using PritaRen.Core.Models;
using PritaRen.UI.Common;


namespace PritaRen.UI.Views
{
    public class ModelView : FrameLayout
    {
        public event EventHandler SortUpClicked;
        public event EventHandler SortDownClicked;
        public event EventHandler EditClicked;
        public event EventHandler ActivateClicked;
        public event EventHandler WarningClicked;
        private TextView _sortOrderTextView;

        public Model Model { get; }
        private bool _isEquipped;

        private View _view;

        public bool IsEquipped
        {
            get { return _isEquipped; }
            set
            {
                _isEquipped = value;
                // Visibility is refreshed on every set, so the activate and equipped parts always
                // follow this flag.
                ToggleActivateOrEquipped(this);
            }
        }

        public bool HasWarning => Model.HasWarnings;

        public ModelView(Context context, Model model) : base(context)
        {
            _view = LayoutInflater.FromContext(context).Inflate(Resource.Layout.ModelView, this, true);

            // Model must be assigned before PopulateViewFromModel, because that step and the
            // thumbnail loading read it.
            WireUpClickEvents(_view);
            Model = model;
            PopulateViewFromModel(_view);
            ToggleActivateOrEquipped(_view);
            // The warning icon is set only here, from the model's state at construction time.
            ToggleWarningVisibility(_view);
        }

        private void WireUpClickEvents(View view)
        {
            view.FindViewById<ImageButton>(Resource.Id.ModelSortUp).Click += (s, e) => SortUpClicked?.Invoke(this, e);
            view.FindViewById<ImageButton>(Resource.Id.ModelSortDown).Click += (s, e) => SortDownClicked?.Invoke(this, e);
            view.FindViewById<Button>(Resource.Id.ModelEditButton).Click += (s, e) => EditClicked?.Invoke(this, e);
            view.FindViewById<Button>(Resource.Id.ModelActivateButton).Click += (s, e) => ActivateClicked?.Invoke(this, e);
            view.FindViewById<ImageButton>(Resource.Id.MMIDWarning).Click += (s, e) => WarningClicked?.Invoke(this, e);
        }

        public void SetSortOrder(int value)
        {
            // Changes the model's own sort order as well as the label. This depends on the cached
            // text view, which the constructor sets.
            Model.SortOrder = value;
            _sortOrderTextView.Text = value.ToString();
        }

        private void PopulateViewFromModel(View view)
        {
            SetModelViewParameters();

            _sortOrderTextView = view.FindViewById<TextView>(Resource.Id.ModelSortNumber);
            _sortOrderTextView.Text = Model.SortOrder.ToString();
            view.FindViewById<TextView>(Resource.Id.ModelName).SetText(Model.Name, TextView.BufferType.Normal);
        }

        private void ToggleActivateOrEquipped(View view)
        {
            FindViewById(Resource.Id.ModelActivateBackground).Visibility = IsEquipped ? ViewStates.Gone : ViewStates.Visible;
            FindViewById(Resource.Id.ModelActivateButton).Visibility = IsEquipped ? ViewStates.Gone : ViewStates.Visible;
            FindViewById(Resource.Id.ModelEquippedBackground).Visibility = IsEquipped ? ViewStates.Visible : ViewStates.Gone;
            FindViewById(Resource.Id.ModelEquippedText).Visibility = IsEquipped ? ViewStates.Visible : ViewStates.Gone;
        }

        private void ToggleWarningVisibility(View view)
        {
            FindViewById(Resource.Id.MMIDWarning).Visibility = HasWarning ? ViewStates.Visible : ViewStates.Gone;
        }

        public void ToggleSortArrows(bool isFirst, bool isLast)
        {
            if (RootView == null) { return; }

            // Invisible rather than Gone keeps the arrow's space, so rows stay aligned whether or
            // not they are first or last.
            FindViewById<ImageButton>(Resource.Id.ModelSortUp).Visibility = isFirst ? ViewStates.Invisible : ViewStates.Visible;
            FindViewById<ImageButton>(Resource.Id.ModelSortDown).Visibility = isLast ? ViewStates.Invisible : ViewStates.Visible;
        }

        private void SetModelViewParameters()
        {
            _view.FindViewById<ImageView>(Resource.Id.ModelThumbnail).SetImageFromUri(Model.ModelImagePath, Model.VehicleType);
        }
    }
}
