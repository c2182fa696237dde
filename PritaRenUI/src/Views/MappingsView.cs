/*
 * Fills a vertical list with one row per monitored feature of a model. SetModel stores the model
 * and rebuilds all rows, and each row is inflated from a layout and given the feature's
 * abbreviation and long name taken from a FeatureEnumerator.
 */
using Android.App;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

using PritaRen.Core.Models;
using PritaRen.UI.Common;

namespace PritaRen.UI.Views
{
    public class MappingsView : LinearLayout
    {
        private LayoutInflater _inflater;
        private Model _model;

        public MappingsView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            _inflater = LayoutInflater.FromContext(context);
        }

        public void SetModel(Model model)
        {
            _model = model;
            UpdateModel();
        }

        private void UpdateModel()
        {
            // Old rows are cleared first so that calling SetModel again replaces the list rather
            // than adding to it.
            RemoveAllViews();
            var enumerator = new FeatureEnumerator(Resources, _model, excludeNoneMonitors: true);
            for (var i = 0; i < _model.MonitorCount; i++)
            {
                AddFeatureToView(_inflater, enumerator.GetAbbr(i), enumerator.GetLongName(i));
            }
        }

        private void AddFeatureToView(LayoutInflater inflater, string abbrString, string nameString)
        {
            // Inflating with this view as parent but not attaching gives the row layout parameters
            // from this LinearLayout; AddView then attaches it.
            var view = inflater.Inflate(Resource.Layout.MappingsRowView, this, false);
            view.FindViewById<TextView>(Resource.Id.MappingsItemId).SetText(abbrString, TextView.BufferType.Normal);
            view.FindViewById<TextView>(Resource.Id.MappingsItemDescription).SetText(nameString, TextView.BufferType.Normal);
            AddView(view);
        }
    }
}
