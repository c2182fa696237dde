/*
 * Turns a list of option strings into grid buttons, creating a new orange Button per position.
 * Each button shows only the text before the first colon and keeps the full entry in its Tag.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.Content;
using Android.Views;
using Android.Graphics;
using Android.Widget;
using _Microsoft.Android.Resource.Designer;

namespace PritaRen.UI.Adapters
{
    public class GridViewSubOptionAdapter : BaseAdapter
    {
        Context _context;
        List<string> _buttons;

        public GridViewSubOptionAdapter(Context _context, List<string> buttons)
        {
            this._context = _context;
            _buttons = buttons;
        }

        public override int Count
        {
            get
            {
                return _buttons.Count;
            }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }

        public override long GetItemId(int position)
        {
            return 0;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // For example, "Gain:5" splits into {"Gain", "5"}, so the button reads Gain while its
            // Tag holds "Gain:5". An entry with no colon is shown whole.
            string[] parameterName = _buttons.ElementAt(position).Split(':');
            Button btnS = new Button(_context)
            {
                LayoutParameters = new Android.Widget.AbsListView.LayoutParams(140, 70)
            };
            btnS.SetPadding(8, 8, 8, 8);
            btnS.Text = parameterName[0];
            btnS.Gravity = GravityFlags.Center;
            btnS.TextSize = 10f;
            // The Tag keeps the unsplit string, so the part after the colon stays available to
            // whoever reads the button.
            btnS.Tag = _buttons.ElementAt(position);
            btnS.SetTextColor(Color.White);
            btnS.SetBackgroundResource(Resource.Drawable.rounded_corner_with_orange_background);
            // With focus and clicks turned off, the touch is left to the grid's item handling.
            btnS.Focusable = false;
            btnS.FocusableInTouchMode = false;
            btnS.Clickable = false;

            return btnS;
        }
    }
}
