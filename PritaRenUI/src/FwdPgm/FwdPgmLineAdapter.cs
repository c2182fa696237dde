using System;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using System.Collections.Generic;
using System.Linq;

namespace PritaRen.UI.FwdPgm
{
    /// <summary>
    /// FwdPgmLine adapterr.
    /// </summary>
    public class FwdPgmLineAdapter : BaseAdapter<FwdPgmLine>
    {
        /// <summary>
        /// Context
        /// </summary>
        private Activity _context = null;
        /// <summary>
        /// List of FwdPgm lines
        /// </summary>
        private FwdPgmLine[] _items = null;
        /// <summary>
        /// Passed to each line so that command lines can tell whether they point at the page being
        /// shown.
        /// </summary>
        private UInt16 _pageId;

        /// <summary>
        /// Initialize a new FwdPgmLineAdapter.
        /// </summary>
        /// <param name="context">Activity context.</param>
        /// <param name="items">Lines to associate with this adapter.</param>
        public FwdPgmLineAdapter(Activity context, IEnumerable<FwdPgmLine> items, UInt16 pageId)
        {
            _context = context;
            // Snapshots the items into an array. Later changes to the source do not show up until
            // a new adapter is made.
            _items = items.ToArray();
            this._pageId = pageId;
        }

        /// <summary>
        /// Required by base class.
        /// </summary>
        /// <param name="position">Item position.</param>
        /// <returns>Item id.</returns>
        public override long GetItemId(int position)
        {
            return position;
        }

        /// <summary>
        /// Returns the item at the provided position.
        /// </summary>
        /// <param name="index">Index.</param>
        /// <returns>Line.</returns>
        public FwdPgmLine GetItemAt(int index)
        {
            return _items[index];
        }

        /// <summary>
        /// Required by base class.
        /// </summary>
        /// <value>Number of items.</value>
        public override int Count
        {
            get { return _items.Length; }
        }

        /// <summary>
        /// Required by base class.
        /// </summary>
        /// <value>Line.</value>
        /// <param name="index">Index.</param>
        public override FwdPgmLine this[int index]
        {
            get { return _items[index]; }
        }

        /// <summary>
        /// Required by base class.
        /// </summary>
        /// <param name="position">Position.</param>
        /// <param name="convertView">Convert view.</param>
        /// <param name="parent">Parent.</param>
        /// <returns>View.</returns>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            FwdPgmLine item = _items[position];

            // Recycled views are fully rebound by SetupView, which resets every field it touches.
            var view = convertView; // re-use an existing view, if one is available

            if (view == null) // otherwise create a new one
            {
                // The layout is inflated with a null parent, so the root view's layout params from
                // XML are not applied.
                view = _context.LayoutInflater.Inflate(Resource.Layout.FwdPgmLineControl, null);
            }
           
            item.SetupView(view, _pageId);
            return view;
        }
    }
}
