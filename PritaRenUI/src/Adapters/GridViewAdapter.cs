/*
 * Builds grid cells from a list of button labels. Each GetView call creates a new LinearLayout
 * holding one orange Button whose text is the label at that position. The layout's Tag carries the
 * same label, so code handling a grid item can tell which entry was touched.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.Views;
using Android.Graphics;
using Android.Widget;
using _Microsoft.Android.Resource.Designer;

namespace PritaRen.UI.Adapters
{
    class GridViewAdapter : BaseAdapter
    {

        Context _context;
        List<string> _list;
        public GridViewAdapter(Context _context, List<string> _listButton, Dictionary<string, Dictionary<string, string>> _dictionary)
        {
            this._context = _context;
            this._list = _listButton;
        }

        public override int Count
        {
            get
            {
                return _list.Count;
            }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }

        public override long GetItemId(int position)
        {
            return 0L;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            LinearLayout linear = new LinearLayout(_context);
            // These are raw pixel values: a 140 by 60 button with an 8 pixel top margin inside its
            // layout.
            LinearLayout.LayoutParams layoutParams = new LinearLayout.LayoutParams(140, 60);
            layoutParams.SetMargins(0, 8, 0, 0);

            var btnS = new Button(_context)
            {
                LayoutParameters = new Android.Widget.AbsListView.LayoutParams(140, 60)
            };
            btnS.SetPadding(3, 3, 5, 3);
            btnS.Text = _list.ElementAt(position);
            btnS.Gravity = GravityFlags.Center;
            btnS.TextSize = 11f;
            linear.Tag = _list.ElementAt(position);
            btnS.SetTextColor(Color.White);
            btnS.SetBackgroundResource(Resource.Drawable.rounded_corner_with_orange_background);

            // The button is made non-focusable and non-clickable so that touches reach the grid's
            // own item handling instead of being consumed by the button.
            btnS.Focusable = false;
            btnS.FocusableInTouchMode = false;
            btnS.Clickable = false;
            linear.Tag = _list.ElementAt(position);
            linear.AddView(btnS, layoutParams);
            return linear;
        }
    }
}
