/*
 * Grid cell that binds an image, a name and a selection state onto a row built from
 * ImageGridSelectRow. A blank name leaves only the image showing; otherwise the selection state
 * picks the flag color, the border drawable and whether the checkbox shows.
 */
using Android.Views;
using Android.Widget;

using PritaRen.UI.Common;
using _Microsoft.Android.Resource.Designer;

namespace PritaRen.UI.Views
{
    public class ImageGridMenuItem : MenuItem
    {
        private ImageView _cellCheckbox;
        private TextView _cellTitle;
        private ImageView _cellImage;
        private View _cellFlag;
        private View _cellKid;

        public int ImageResourceId { get; set; }
        public string Name { get; set; }
        public bool IsSelected { get; set; }
        public int Value { get; set; }

        public override int CellLayoutResource => Resource.Layout.ImageGridSelectRow;

        public override void SetupView(View view)
        {
            _cellCheckbox = view.FindViewById<ImageView>(Resource.Id.CellCheckBox);
            _cellTitle = view.FindViewById<TextView>(Resource.Id.CellTitle);
            _cellImage = view.FindViewById<ImageView>(Resource.Id.CellImage);
            _cellFlag = view.FindViewById<View>(Resource.Id.CellFlag);
            _cellKid = view.FindViewById<View>(Resource.Id.Kids);

            _cellTitle.Text = Name;
            _cellImage.SetImageResource(ImageResourceId);

            // Whitespace-only names count as blank. Returning here also skips the flag color and
            // background, so the view keeps whatever background it already had.
            if (string.IsNullOrWhiteSpace(Name))
            {
                _cellTitle.Visibility = ViewStates.Gone;
                _cellCheckbox.Visibility = ViewStates.Gone;
                _cellFlag.Visibility = ViewStates.Gone;
                _cellKid.Visibility = ViewStates.Gone;
                return;
            }

            int blackColorId = Resource.Color.themeDark;
            _cellKid.Visibility = ViewStates.Visible;
            _cellFlag.Visibility = ViewStates.Visible;
            _cellTitle.Visibility = ViewStates.Visible;
            _cellTitle.Visibility = ViewStates.Gone;
            // Selected cells get a BurntOrange flag and an orange border; unselected cells get a
            // themeDark flag and a grey border.
            _cellFlag.SetBackgroundResource(IsSelected ? Resource.Color.BurntOrange : blackColorId);
            view.SetBackgroundResource(IsSelected ? Resource.Drawable.border_box_orange_unfilled : Resource.Drawable.border_box_grey_unfilled);
            _cellCheckbox.Visibility = IsSelected ? ViewStates.Visible : ViewStates.Gone;
        }
    }
}
