/*
 * Adapts a list of warning strings to an Android list, one text row per warning. The list object
 * passed in is stored, not copied, so later changes to it show once the list is redrawn.
 */
using Android.Views;
using Android.Widget;
using System.Collections.Generic;
using Resource = _Microsoft.Android.Resource.Designer.Resource;

namespace PritaRen.UI.Adapters
{
    public class TelemetryWarningAdapter : BaseAdapter
    {
        private List<string> _WarningList;

        public TelemetryWarningAdapter(Android.Content.Context _context, List<string> _WarningList)
        {
            this._WarningList = _WarningList;
        }

        public override int Count
        {
            get { return _WarningList.Count; }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            // Out-of-range positions yield an empty string instead of throwing. In-range strings
            // are converted to a Java object for the Android API.
            if (position >= 0 && position < Count)
            {
                return _WarningList[position];
            }
            return string.Empty;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            ViewHolderPopUp vh = null;
            View view = convertView;
            // New rows are inflated with a cached holder; recycled rows reuse the holder in their
            // Tag.
            if (view == null)
            {
                view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.WarningPopUpRowItem, parent, false);

                vh = new ViewHolderPopUp();
                vh.WarningText = view.FindViewById<TextView>(Resource.Id.warningText);

                view.Tag = vh;
            }
            else
            {
                vh = (ViewHolderPopUp)view.Tag;
            }

            if (position < _WarningList.Count)
            {
                vh.WarningText.Text = _WarningList[position].ToString();
            }

            return view;
        }
    }
}
