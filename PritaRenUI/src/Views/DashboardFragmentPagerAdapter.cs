/*
 * Supplies dashboard pages to a view pager from three lists. These are the cached pages added
 * through AddItem, the telemetry configuration pages, and the visible list that Count, GetItem and
 * the titles read from. NotifyDataSetChanged rebuilds the visible list as the cached pages
 * followed by the telemetry configuration pages before the base pager refreshes. GetItemPosition
 * keeps fragments whose type matches a cached non-telemetry page and tells the pager to recreate
 * all others.
 */
using System.Collections.Generic;
using System.Linq;
using AndroidX.Fragment.App;
using Fragment = AndroidX.Fragment.App.Fragment;
using PritaRen.UI.Pages;
using Java.Lang;
using String = Java.Lang.String;
using PritaRen.Core.Models;

namespace PritaRen.UI.Views
{
    public class DashboardFragmentPagerAdapter : FragmentStatePagerAdapter
    {
        private FragmentManager _fm;

        public List<GenericPagerItem> _pagerItemList;
        public List<GenericPagerItem> _cachedPagerItemList;
        public List<GenericPagerItem> _telemetryConfigPagerItemList;

        public DashboardFragmentPagerAdapter(FragmentManager fm) : base(fm)
        {
            _fm = fm;
            _pagerItemList = new List<GenericPagerItem>();
            _cachedPagerItemList = new List<GenericPagerItem>();
            _telemetryConfigPagerItemList = new List<GenericPagerItem>();
        }

        /// <summary>
        /// A non-telemetry item is skipped when one with the same fragment type and page already
        /// exists. Telemetry items are always added, duplicates included. An added item goes into
        /// both the visible list and the cached list.
        /// </summary>
        public void AddItem(GenericPagerItem pagerItem)
        {
            var exists = false;

            if (pagerItem.Page != DashboardPage.Telemetry)
            {
                exists = _pagerItemList.Any(item => item.Base.GetFragment().GetType()
                                                    == pagerItem.Base.GetFragment().GetType()
                                                    && item.Page == pagerItem.Page);
            }

            if (!exists)
            {
                _pagerItemList.Add(pagerItem);
                _cachedPagerItemList.Add(pagerItem);
            }
        }

        /// <summary>
        /// index must be valid in both the telemetry configuration list and the visible list, or
        /// RemoveAt throws. The closing rebuild then replaces the visible list with the cached
        /// items followed by the telemetry list.
        /// </summary>
        public void ReplaceItem(GenericPagerItem pagerItem, int index)
        {
            _telemetryConfigPagerItemList.RemoveAt(index);
            _telemetryConfigPagerItemList.Insert(index, pagerItem);
            _pagerItemList.RemoveAt(index);
            _pagerItemList.Insert(index, pagerItem);
            this.NotifyDataSetChanged();
        }

        public GenericPagerItem GetGenericPagerItem(int position)
        {
            return _pagerItemList[position];
        }

        public override void NotifyDataSetChanged()
        {
            _pagerItemList.Clear();

            _pagerItemList.AddRange(_cachedPagerItemList);
            _pagerItemList.AddRange(_telemetryConfigPagerItemList);

            base.NotifyDataSetChanged();
        }


        /// <summary>
        /// Clears all three lists without notifying the pager.
        /// </summary>
        public void RemoveAllFragments()
        {
            _telemetryConfigPagerItemList.Clear();
            _cachedPagerItemList.Clear();
            _pagerItemList.Clear();
        }

        /// <summary>
        /// The item goes into the visible list only, so the next NotifyDataSetChanged rebuild drops
        /// it.
        /// </summary>
        public void AddTelemetryItem(GenericPagerItem pagerItem)
        {
            _pagerItemList.Add(pagerItem);
        }

        /// <summary>
        /// Matches on fragment type alone, against the first cached item of that type. PositionNone
        /// makes the pager discard and recreate the fragment at the next refresh. That happens for
        /// every telemetry page and every unmatched type.
        /// </summary>
        public override int GetItemPosition(Java.Lang.Object objectValue)
        {
            var fragment = (Fragment)objectValue;

            GenericPagerItem pagerItem = null;
            try
            {
                pagerItem = _cachedPagerItemList.FirstOrDefault(
                    item => item.Base.GetFragment().GetType() == fragment.GetType());
            }
            catch (Java.Lang.Exception)
            {
                // A Java exception thrown by GetFragment during the search counts as no match.
                pagerItem = null;
            }

            if (pagerItem != null && pagerItem.Page != DashboardPage.Telemetry)
            {
                return PositionUnchanged;
            }

            return PositionNone;
        }

        public override int Count => _pagerItemList.Count;

        public override Fragment GetItem(int position)
        {
            return _pagerItemList[position].Base.GetFragment();
        }

        /// <summary>
        /// Unlike GetItem and GetPageTitleFormatted, this returns DashboardPage.Undefined for an
        /// out-of-range position instead of throwing.
        /// </summary>
        public DashboardPage GetItemPage(int position)
        {
            var model = DashboardPage.Undefined;
            if (position >= 0 && position < _pagerItemList.Count)
            {
                model = _pagerItemList[position].Page;
            }

            return model;
        }

        public override ICharSequence GetPageTitleFormatted(int position)
        {
            return new String(_pagerItemList[position].Title);
        }

    }

    public class GenericPagerItem : Java.Lang.Object
    {
        public IPageBase Base { get; set; }
        public DashboardPage Page { get; set; }
        public string Title { get; set; }

        public GenericPagerItem(IPageBase page, DashboardPage action, string title)
        {
            Base = page;
            Page = action;
            Title = title;
        }
    }

}
