using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;

namespace PritaRen.UI.Adapters
{
    /// <summary>
    /// Pager over the overlay permission pages. Fragments must be added before the pager reads
    /// Count.
    /// </summary>
    class OverlayPermissionAdapter : FragmentPagerAdapter
    {
        private readonly List<Fragment> _fragmentList;

        public OverlayPermissionAdapter(FragmentManager fm)
            : base(fm)
        {
            _fragmentList = new List<Fragment>();
        }

        public override int Count
        {
            get
            {
                return _fragmentList.Count;
            }
        }

        public override Fragment GetItem(int position)
        {
            return _fragmentList[position];
        }

        public void AddFragment(Fragment frag)
        {
            _fragmentList.Add(frag);
        }
    }
}
