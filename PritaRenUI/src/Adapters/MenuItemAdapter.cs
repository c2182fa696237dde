/*
 * Shows an array of the app's MenuItem objects in a list. Each item chooses its own cell layout
 * through CellLayoutResource and fills the inflated view through SetupView.
 */
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Views;
using Android.Widget;
using PritaRen.UI.Views;

namespace PritaRen.UI.Adapters
{
    public class MenuItemAdapter : BaseAdapter<MenuItem>
    {
        private MenuItem[] _menuItems;
        private Activity _context;

        public MenuItem[] MenuItems
        {
            get { return _menuItems; }
        }

        public override int Count
        {
            get
            {
                return _menuItems.Length;
            }
        }

        public MenuItemAdapter(Activity context, IEnumerable<MenuItem> menuItems)
        {
            _context = context;
            // The items are copied into an array once, so later changes to the source sequence do
            // not reach the adapter.
            _menuItems = menuItems.ToArray();           
        }

        public override long GetItemId(int position)
        {
            return position;
        }
        public MenuItem GetMenuItemAt(int index)
        {
            return _menuItems[index];
        }
        public override MenuItem this[int position]
        {
            get { return _menuItems[position]; }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var menuItem = _menuItems[position];
            // A new view is inflated on every call with a null root, and convertView is never
            // reused.
            var view = _context.LayoutInflater.Inflate(menuItem.CellLayoutResource, null);         
            menuItem.SetupView(view);

            return view;
        }

    }
}
