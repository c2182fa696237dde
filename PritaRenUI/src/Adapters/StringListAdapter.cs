/*
 * Adapts a fixed array of strings to an Android list and highlights at most one selected row. The
 * list passed in is copied to an array at construction, so its length never changes. SetSelection
 * stores an index and triggers a redraw, and GetView colours that row BurntOrange and the others
 * themeDark, with white text in both cases.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using System.Collections.Generic;
using Resource = _Microsoft.Android.Resource.Designer.Resource;


namespace PritaRen.UI.Adapters
{
    public class StringListAdapter : Android.Widget.BaseAdapter
    {
        private Context _context;
        private string[] _stringList;
        /// <summary>
        /// -1 means no row is highlighted.
        /// </summary>
        private int _selectedItem = -1;


        public StringListAdapter(Context _context, List<string> list)
        {
            this._context = _context;
            _stringList = list.ToArray();
        }


        /// <summary>
        /// Any int is accepted; a position outside the list simply highlights nothing.
        /// </summary>
        public void SetSelection(int position)
        {
            _selectedItem = position;
            NotifyDataSetChanged();
        }


        public override int Count
        {
            get { return _stringList.Length; }
        }

        /// <summary>
        /// Overwrites the string at index instead of shifting the others. Out-of-range indexes are
        /// ignored, such as 3 on a three-item list. The row shows the new text at its next GetView.
        /// </summary>
        public void Insert(string str, int index)
        {
            if (index < 0 || index >= _stringList.Length)
            {
                return;
            }

            _stringList[index] = str;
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
            StringViewHolder vh = null;
            View view = convertView;
            // New rows are inflated and get a cached holder. Recycled rows reuse the holder stored
            // in their Tag.
            if (view == null)
            {
                view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.StringListItem, parent, false);
    
                vh = new StringViewHolder();
                vh.StringTextView = view.FindViewById<TextView>(Resource.Id.itemText);
                vh.StringLayout = view.FindViewById<LinearLayout>(Resource.Id.itemLayout);
    
                view.Tag = vh;
            }
            else
            {
                vh = (StringViewHolder)view.Tag;
            }
    
            if (position < _stringList.Length)
            {
                vh.StringTextView.Text = _stringList[position];
            }
    
            // Both branches set the background and text colour, because a recycled view may still
            // carry another row's highlight.
            if (position == _selectedItem)
            {
                vh.StringLayout.SetBackgroundResource(Resource.Color.BurntOrange);
                vh.StringTextView.SetTextColor(new Color(ContextCompat.GetColor(view.Context, Resource.Color.White)));
            }
            else
                {
                    int backgroundSelect = Resource.Color.themeDark;
                    int textSelect = Resource.Color.White;

                    vh.StringLayout.SetBackgroundResource(backgroundSelect);
                    vh.StringTextView.SetTextColor(new Color(ContextCompat.GetColor(view.Context, textSelect)));
                }
    
            return view;
        }
    }
}
