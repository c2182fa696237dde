/*
 * Supplies rows for a list of strings and highlights one selected row. SetSelection records the
 * index and asks the list to redraw. GetView inflates or recycles a row and reaches its text and
 * layout through a ListViewHolder kept in the view's Tag. It then colors the row orange with white
 * text when selected, or dark with white text otherwise.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using System;
using System.Collections.Generic;
using System.Linq;
using _Microsoft.Android.Resource.Designer;

namespace PritaRen.UI.Adapters
{
    public class SpinnerListAdapter : BaseAdapter
    {
        private Context _context;
        private string[] _stringList;
        /// <summary>
        /// -1 means no row is selected, because no position ever equals it.
        /// </summary>
        private int _selectedItem = -1;

        
        public SpinnerListAdapter(Context _context, List<string> list)
        {
            this._context = _context;
            _stringList = list.ToArray();
        }

        /// <summary>
        /// Overwrites the string at index rather than shifting the other entries. An out-of-range
        /// index is ignored, and no redraw is requested, so the new text appears the next time the
        /// row is drawn.
        /// </summary>
        public void Insert(string str, int index)
        {
            if (index < 0 || index >= _stringList.Length)
            {
                return;
            }
            _stringList[index] = str;
        }

        public void SetSelection(int position)
        {
            _selectedItem = position;
            this.NotifyDataSetChanged();
        }

        public override int Count
        {
            get
            {
                return _stringList.Length;
            }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            ListViewHolder holder = null;

            var view = convertView;
            if (view == null)
            {
                view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.SimpleListItemWithPadding, parent, false);
                holder = new ListViewHolder();
                holder.StringTextView = view.FindViewById<TextView>(Resource.Id.itemText);
                holder.StringLayout = view.FindViewById<LinearLayout>(Resource.Id.itemLayout);

                view.Tag = holder;
            }
            else
            {
                holder = (ListViewHolder)view.Tag;
            }

            if (position < _stringList.Length)
            {
                holder.StringTextView.Text = _stringList[position];
            }

            // Both branches set the colors because a recycled view may still carry the highlight
            // from the row it showed before.
            if (position == _selectedItem)
            {
                // Example: after SetSelection(2), row 2 gets the PumpkinOrange background and
                // every other row gets themeDark.
                holder.StringLayout.SetBackgroundResource(Resource.Color.PumpkinOrange);
                holder.StringTextView.SetTextColor(new Color(ContextCompat.GetColor(view.Context, Resource.Color.White)));
            }
            else
            {
                var bgColor = Resource.Color.themeDark;
                var txtColor = Resource.Color.White;

                holder.StringLayout.SetBackgroundResource(bgColor);
                holder.StringTextView.SetTextColor(new Color(ContextCompat.GetColor(view.Context, txtColor)));

            }

            return view;
        }

        /// <summary>
        /// Derives from Java.Lang.Object so that it can be stored in View.Tag.
        /// </summary>
        public class ListViewHolder : Java.Lang.Object
        {
            public TextView StringTextView {get; set;}
            public LinearLayout StringLayout { get; set; }
        }
    }
}
