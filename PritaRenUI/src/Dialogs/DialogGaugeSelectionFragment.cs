/*
 * Shows a dialog for picking one of five gauge styles, each previewed by a live gauge view inside
 * a square bordered cell, with the cells laid out two per row. OnCreateView fills the type
 * mapping, the margin, the cell size and the _gauges list before any cell is built, because
 * MakeGaugeView reads all four. Tapping a cell stores its gauge type and dismisses with Ok. Cancel
 * dismisses with the type given to the constructor. Every gauge created is kept in _gauges so that
 * OnDestroy can dispose of it.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Google.Android.Material.Tabs;
using PritaRen.Core;
using PritaRen.Core.Telemetry;
using PritaRen.Core.Telemetry.Configuration;
using PritaRen.UI.Common;
using PritaRen.UI.Views.Telemetry;

namespace PritaRen.UI.Dialogs
{
    public class DialogGaugeSelectionFragment : BaseDialogFragment<DialogGaugeSelectionResultEventArgs>
    {
        private GaugeType _selectedGaugeType;
        /// <summary>
        /// Maps each selectable gauge type to the view class that MakeGaugeView instantiates for
        /// its preview, so its keys decide which cells appear.
        /// </summary>
        private Dictionary<GaugeType, Type> _typeToTypeMapping;
        private int _screenWidth;
        private int _margin;
        private int _gaugeDimension;
        private View _mainView;
        private List<Gauge> _gauges;

        public DialogGaugeSelectionFragment(GaugeType gaugeType)
        {
            _selectedGaugeType = gaugeType;                     // Used to highlight the current selected option.
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            _mainView = inflater.Inflate(Resource.Layout.DialogGaugeSelection, container, false);

            var cancelButton = _mainView.FindViewById<Button>(Resource.Id.DialogCancelButton);
            cancelButton.Click += (s, e) => DismissAndRaiseEvent(DialogResult.Cancel, new DialogGaugeSelectionResultEventArgs()
            {
                SelectedGaugeType = _selectedGaugeType
            });

            _gauges = new List<Gauge>();

            // Each key yields one cell, so adding an entry here adds a cell. The value type needs
            // a constructor that accepts the Activity.
            _typeToTypeMapping = new Dictionary<GaugeType, Type>()
            {
                { GaugeType.Sweep, typeof(SweepGauge)},
                { GaugeType.Upsweep, typeof(UpsweepGauge)},
                { GaugeType.Bargauge, typeof(BarGauge)},
                { GaugeType.Quadrant, typeof(QuarterRadialGauge)},
                { GaugeType.Radial, typeof(FullRadialGauge)}


            };

            _margin = (int)this.Resources.GetDimension(Resource.Dimension.StandardMargin);
            var width1 = _mainView.Width;
            var width2 = this.View?.Width;
            // The width comes from the display metrics rather than the view, in
            // density-independent units; width1 and width2 are only logged.
            _screenWidth = this.GetWidth();
            SollazaLogger.WriteLine($"Widths:  {_screenWidth}, {width1}, {width2}");

            // The margin is converted from pixels to dp and six margins are taken off the width
            // before halving for two cells. For example, at density 2.0 with a 1080 px display and
            // a 16 px margin: 540 - 96/2 = 492, halved to 246 dp, then scaled back to 492 px on
            // the next line.
            var pixelWidth = (_screenWidth - 6 * _margin / this.Resources.DisplayMetrics.Density) / 2;
            _gaugeDimension = (int)((pixelWidth) * this.Resources.DisplayMetrics.Density);

            var rowContainer = _mainView.FindViewById<LinearLayout>(Resource.Id.rowContainer);

            Queue<View> viewQueue = new Queue<View>();
            foreach (var p in _typeToTypeMapping.Keys)
            {
                viewQueue.Enqueue(MakeGaugeView(p));
            }

            while(viewQueue.Count > 0)
            {
                // Rows take two views while at least two remain, so five gauges give rows of 2, 2
                // and 1.
                var count = viewQueue.Count >= 2 ? 2 : viewQueue.Count;
                LinearLayout group = new LinearLayout(this.Activity);

                var rowLayoutParams = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent);

                group.Orientation = Android.Widget.Orientation.Horizontal;
                // Centring keeps a lone last cell in the middle of its row.
                group.SetGravity(Android.Views.GravityFlags.CenterHorizontal);
                for (int i = 0; i < count; i++)
                {
                    var view = viewQueue.Dequeue();
                    group.AddView(view);
                }

                rowContainer.AddView(group);
            }

            return _mainView;

        }



        public override void OnDestroy()
        {
            // _gauges is still null if the view was never created, so the loop is skipped then.
            if (_gauges != null)
            {
                foreach (var g in _gauges)
                {
                    g?.Dispose();
                }
            }
            base.OnDestroy();
        }

        private int GetWidth()
        {
            var dm = this.Resources.DisplayMetrics;
            // Converts pixels to dp, e.g. 1080 px at density 2.0 gives 540.
            return (int)(dm.WidthPixels / dm.Density);
        }


        private View MakeGaugeView(GaugeType which)
        {

            // The indexer throws for a type with no mapping entry. Callers pass only keys of the
            // mapping.
            var gauge = (Gauge)Activator.CreateInstance(_typeToTypeMapping[which], this.Activity);
            var layout = new LinearLayout(this.Activity);
            var layoutParams = new LinearLayout.LayoutParams(_gaugeDimension, _gaugeDimension);

            layoutParams.SetMargins(_margin, _margin, _margin, _margin);
            layout.LayoutParameters = layoutParams;
            // A white border marks the type passed in as the current one; all other cells get a
            // black border.
            var bgResId = (_selectedGaugeType == which) ? Resource.Drawable.border_box_white_unfilled : Resource.Drawable.border_box_black_unfilled;
            layout.SetBackgroundResource(bgResId);
            layout.AddView(gauge);

            layout.Click += (s, e) =>
            {
                // The field is updated before the event is raised so the result carries the tapped
                // type.
                _selectedGaugeType = which;
                DismissAndRaiseEvent(DialogResult.Ok, new DialogGaugeSelectionResultEventArgs()
                {
                    SelectedGaugeType = _selectedGaugeType
                });
            };

            _gauges.Add(gauge);

            return layout;
        }
    }  
}
