/*
 * Adapts a list of file picker view models to an Android list by creating one FilePickerItem per
 * model up front and keeping them in a dictionary keyed by position. GetView hands back the stored
 * item's own view instead of inflating or recycling one. Callers can reach the same item objects
 * through Items or GetFilePickerItem.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using PritaRen.Core.ViewModels;
using PritaRen.UI.Views;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PritaRen.UI.Adapters
{
    class FilePickerAdapter : BaseAdapter<FilePickerViewModel>
    {
        readonly Activity _context;
        List<FilePickerViewModel> _list;
        Dictionary<int, PritaRen.UI.Views.FilePickerItem> _items;

        public FilePickerAdapter(Activity context, List<FilePickerViewModel> list)
        {
            _context = context;
            _list = list;
            _items = new Dictionary<int, PritaRen.UI.Views.FilePickerItem>();
            // _items is filled only here, with one entry per list element as the list stands now,
            // keyed 0 to Count-1.
            for (int i = 0; i < _list.Count; i++)
            {
                FilePickerItem item = new FilePickerItem(_context, _list[i]);
                _items.Add(i, item);
            }
        }

        public override int Count
        {
            get
            {
                return _list.Count;
            }
        }

        public FilePickerItem[] Items
        {
            get
            {
                List<FilePickerItem> arr = new List<FilePickerItem>();
                foreach (int key in _items.Keys)
                {
                    arr.Add(_items[key]);
                }
                return arr.ToArray();
            }
        }
        
        public override FilePickerViewModel this[int index]
        {
            get
            {
                return _list[index];
            }
        }

        public PritaRen.UI.Views.FilePickerItem GetFilePickerItem(int position)
        {
            // Returns null rather than throwing for a position that has no item.
            if (_items.ContainsKey(position))
            {
                return _items[position];
            }
            return null;
        }
       

        public override Java.Lang.Object GetItem(int position)
        {
            // The int position is converted to a Java object and returned in place of the model;
            // the indexer is what returns the model itself.
            return position;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // convertView is ignored, so each position always shows the view owned by its own
            // FilePickerItem.
            return _items[position].GetView();    
        }

    }    
}
