/*
 * Adapts a list of telemetry attributes with display names to an Android list. Entries whose
 * attribute is INVALID act as bold, centred spacer rows. The list is copied to an array at
 * construction. A selection can be set by index or by attribute, which is mapped through IndexOf.
 * The selected row gets the BurntOrange background, and spacer rows are never highlighted.
 */
using Android.Content;
using Android.Graphics;
using AndroidX.Core.Content;
using Newtonsoft.Json;
using PritaRen.Core.Telemetry;
using System.Collections.Generic;
using System;
using Resource = _Microsoft.Android.Resource.Designer.Resource;

using Android.Views;
using Android.Widget;

namespace PritaRen.UI.Adapters
{
    public class TelemetryItemInfo
    {
        /// <summary>
        /// StringEnumConverter makes JSON carry the enum member's name instead of its number, and
        /// reads names back.
        /// </summary>
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public TeleAttributes Attribute;
        public string DisplayName { get; set; }
    }


    public class TelemetryItemAdapter : BaseAdapter<TelemetryItemInfo>
    {
        private Context _context;
        private TelemetryItemInfo[] _attribList;
        /// <summary>
        /// The gravity the layout gives the text view, captured at inflation and restored on normal
        /// rows.
        /// </summary>
        private GravityFlags _normalGravity;
        private int _selectedItem = -1;
        
        private int _bkgColorNormal = Resource.Color.Grey80;
        private int _bkgColorSelected = Resource.Color.BurntOrange;
        private int _txtColor = Resource.Color.White;


        public TelemetryItemAdapter(Context _context, List<TelemetryItemInfo> list)
        {
            this._context = _context;
            _attribList = list.ToArray();
        }

        /// <summary>
        /// An INVALID or absent attribute gives -1 from IndexOf, which the range check rejects, so
        /// the previous selection stays.
        /// </summary>
        public void SetSelection(TeleAttributes attrib)
        {
            SetSelection(IndexOf(attrib));
        }

        public void SetSelection(int position)
        {
            if (position < 0 || position >= _attribList.Length)
            {
                return;
            }

            _selectedItem = position;
            NotifyDataSetChanged();
        }

        public override int Count
        {
            get { return _attribList.Length; }
        }

        /// <summary>
        /// Returns the first match. INVALID is never searched, so spacer rows can't be selected by
        /// attribute.
        /// </summary>
        public int IndexOf(TeleAttributes attrib)
        {
            int index = -1;
            if (attrib != TeleAttributes.INVALID)
            {
                for (int i = 0; i < _attribList.Length; i++)
                {
                    if (_attribList[i].Attribute == attrib)
                    {
                        index = i;
                        break;
                    }
                }
            }
            return index;
        }


        public override long GetItemId(int position)
        {
            return position;
        }


        /// <summary>
        /// An out-of-range index throws from the array access, as does the indexer below.
        /// </summary>
        public TelemetryItemInfo GetItemAt(int index)
        {
            return _attribList[index];
        }


        public override TelemetryItemInfo this[int index]
        {
            get { return _attribList[index]; }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            AttribViewHolder vh = null;
            View view = convertView;
            if (view == null)
            {
                view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.TeleAttributeLine, parent, false);

                vh = new AttribViewHolder();
                vh.StringTextView = view.FindViewById<TextView>(Resource.Id.itemText);
                vh.StringLayout = view.FindViewById<LinearLayout>(Resource.Id.itemLayout);

                // Captured before any change, so recycled rows that were spacers, with Center
                // gravity, can be reset.
                _normalGravity = vh.StringTextView.Gravity;

                view.Tag = vh;
            }
            else
            {
                vh = (AttribViewHolder)view.Tag;
            }

            bool bIsSpacerItem = false;
            if (position < _attribList.Length)
            {
                vh.StringTextView.Text = _attribList[position].DisplayName;
                // A spacer keeps its display name as the header text.
                bIsSpacerItem = (_attribList[position].Attribute == TeleAttributes.INVALID);
            }

            if (bIsSpacerItem)
            {
                vh.StringLayout.SetBackgroundResource(_bkgColorNormal);
                vh.StringTextView.SetTextColor(new Color(ContextCompat.GetColor(view.Context, _txtColor)));
                vh.StringTextView.Gravity = GravityFlags.Center;
                vh.StringTextView.SetTypeface(null, TypefaceStyle.Bold);
                return view;
            }

            // Resets gravity and typeface on a recycled view that last showed a spacer.
            vh.StringTextView.Gravity = _normalGravity;
            vh.StringTextView.SetTypeface(null, TypefaceStyle.Normal);
            if (position == _selectedItem)
            {
                vh.StringLayout.SetBackgroundResource(_bkgColorSelected);
                vh.StringTextView.SetTextColor(new Color(ContextCompat.GetColor(view.Context, _txtColor)));
            }
            else
            {
                vh.StringLayout.SetBackgroundResource(_bkgColorNormal);
                vh.StringTextView.SetTextColor(new Color(ContextCompat.GetColor(view.Context, _txtColor)));
            }

            return view;
        }
    }
}
