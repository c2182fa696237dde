/*
 * Shows a battery panel whose inner strip layout switches between a no-data panel and a live
 * panel. The live panel is a percent label over ten stacked bars, and their backgrounds switch
 * between full and empty to show charge. The constructor inflates the layout, OnFinishInflate
 * looks up the child views and builds the first panel, and OnSizeChanged caches the title and
 * banner heights, works out the height left for the strips and rebuilds. IsTelemetryActive picks
 * which panel is built, and _lastBatteryPercent carries the shown percentage across rebuilds,
 * which create all strip children anew.
 */
using System.Threading;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Core.Content;
using Java.Lang;
using _Microsoft.Android.Resource.Designer;

namespace PritaRen.UI.Views.Telemetry
{
    public class BatteryStatusStrips : ConstraintLayout
    {
        /// <summary>
        /// Serves as the number of bars that are built and updated, as the divisor that turns a
        /// percentage into bars, and as the starting bar height before a usable size is known.
        /// </summary>
        private const int MIN_BAR_HEIGHT = 10; //We have 10 bars on the control panel
        
        private TextView _titleView;
        private LinearLayout _batteryMainLayout; //The parent layout for battery and icon
        private LinearLayout _batteryStripLayout; //The layout with the contents (text, bars)
        private ImageView _smartImageView; //The banner if telem is active
        
        /// <summary>
        /// Holds the last percentage shown. It is written only while telemetry is active, and
        /// rebuilds reuse it for the label text.
        /// </summary>
        private int _lastBatteryPercent;


        public bool IsTelemetryActive
        {
            get
            {
                return _isTelemActive;
            }
            set
            {
                // Only a real change does anything. Off the main thread, the field is not written
                // until the posted callback runs, so reading the property straight after such a
                // set still returns the old value.
                if (_isTelemActive != value)
                {
                    //Did this to ensure that we update UI on the main thread if dev calls this and forgets to run on main
                    if (Looper.MainLooper.Thread == Java.Lang.Thread.CurrentThread())
                    {
                        _isTelemActive = value;
                        TelemetryStatusChanged();
                    }
                    else
                    {
                        Android.App.Application.SynchronizationContext.Post(_ =>
                        {
                            _isTelemActive = value;
                            TelemetryStatusChanged();
                        }, null);
                    }
                }
            }
        }
        private bool _isTelemActive = false;
        /// <summary>
        /// Weights for the children of _batteryMainLayout, looked up by child index in
        /// SetBatteryLayoutParams. Each set sums to 1, so the main layout must have no more than
        /// three children.
        /// </summary>
        readonly float[] Zoom_Params = new float[] { 0.35f, 0.30f, 0.35f };
        readonly float[] Norm_Params = new float[] { 0.25f, 0.5f, 0.25f };

        //Computed on size changed
        private int _titleHeight = -1;
        /// <summary>
        /// A value of -1 means the height has not been measured yet, so the panel builders check
        /// for a negative value before using these.
        /// </summary>
        private int _stripsHeight = -1;
        private int _imgHeight = -1;
        /// <summary>
        /// Set by UpdateBattChargeStatus from the percent label's height, not on size change.
        /// </summary>
        private int _labelHeight = -1;


        /// <summary>
        /// Inflates the layout into this view; child lookups wait for OnFinishInflate.
        /// </summary>
        public BatteryStatusStrips(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            ((LayoutInflater)Context.GetSystemService("layout_inflater")).Inflate(Resource.Layout.BatteryStatusStrips, this);
        }

        protected override void OnFinishInflate()
        {
            // The controls must be found before the first rebuild. No sizes are cached yet, so the
            // panel builders fall back to their default sizes.
            FindControls();
            ResetBatteryView();
        }
        /// <summary>
        /// Find the battery controls
        /// </summary>
        protected void FindControls()
        {
            _batteryMainLayout = FindViewById<LinearLayout>(Resource.Id.BatteryMainLayout);
            _smartImageView = FindViewById<ImageView>(Resource.Id.smartImg);
            _batteryStripLayout = FindViewById<LinearLayout>(Resource.Id.BatteryStripLayout);
            _titleView = FindViewById<TextView>(Resource.Id.battery_title_tv);
        }
        public void ResetBatteryView()
        {
            _batteryStripLayout.RemoveAllViews();
            if (!IsTelemetryActive)
            {
                InitNoTelemetryView();
            }
            else
            {
                InitTelemetryView();
            }
            // Reapplies the stored percentage so the new bars show the right fill. Outside
            // telemetry mode this call does nothing.
            UpdateBattChargeStatus(_lastBatteryPercent);
        }

        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            base.OnSizeChanged(w, h, oldw, oldh);

            //Reset the cached view sizes
            _titleHeight = TotalViewHeight(this._titleView);
            // Heights include vertical padding. Before the children are laid out they read 0, so
            // each falls back to 15% of the view height: a 400px view gives 60px each and leaves
            // 280px for the strips.
            if (_titleHeight <= 0)
            {
                _titleHeight = (int)(h * 0.15);
            }

            _imgHeight = TotalViewHeight(this._smartImageView);
            if (_imgHeight <= 0) {
                _imgHeight = (int)(h * 0.15);
            }

            _stripsHeight = h - _titleHeight - _imgHeight;
            //Trigger reset
            ResetBatteryView();
        }

        public void UpdateSmartImage(bool telemValid, bool isZoomed)
        {
            if (!telemValid)
            {
                // When telemetry is active, this empties every bar and stores 0 as the last
                // percentage; in no-telemetry mode it has no effect.
                UpdateBattChargeStatus(0);
                if (isZoomed)
                {
                    _smartImageView.SetPadding(20, 0, 20, 0);
                }
                else
                {
                    _smartImageView.SetPadding(20, 0, 20, 0);
                }
                _smartImageView.SetScaleType(ImageView.ScaleType.CenterInside);
                if(this.Context != null)
                {
                    _smartImageView.SetImageDrawable(ContextCompat.GetDrawable(this.Context, Resource.Drawable.smartlogo_nodata));
                }
            }
            else
            {
                // Valid data shows the banner with less padding than the no-data logo.
                _smartImageView.SetPadding(12, 6, 12, 6);
                _smartImageView.SetScaleType(ImageView.ScaleType.CenterInside);
                if (this.Context != null)
                {
                    _smartImageView.SetImageDrawable(ContextCompat.GetDrawable(this.Context, Resource.Drawable.smart_banner));
                }
            }
        }
        public void SetBatteryLayoutParams(bool isZoomed)
        {
            for (int i = 0; i < _batteryMainLayout.ChildCount; i++)
            {
                // Every child must use LinearLayout parameters for this cast to succeed.
                Android.Widget.LinearLayout.LayoutParams lParams = (Android.Widget.LinearLayout.LayoutParams)_batteryMainLayout.GetChildAt(i).LayoutParameters;
                if (isZoomed)
                {
                    lParams.Weight = Zoom_Params[i];
                }
                else
                {
                    lParams.Weight = Norm_Params[i];
                }
                // Assigning the parameters back makes the layout apply the new weight.
                _batteryMainLayout.GetChildAt(i).LayoutParameters = lParams;
            }
        }
        public void UpdateBattChargeStatus(int percent)
        {
            // Nothing happens while telemetry is inactive, not even storing the percentage,
            // because child 0 is the percent label only in the telemetry panel.
            if (IsTelemetryActive)
            {
                TextView percentStripTextView = _batteryStripLayout.GetChildAt(0) as TextView;
                this._lastBatteryPercent = percent;
                percentStripTextView.Text = percent.ToString();
                // Cached so the next InitTelemetryView can size the bars around the label's
                // measured height.
                this._labelHeight = TotalViewHeight(percentStripTextView);

                // Counts the empty bars from the top using integer division. 73% gives 10 - 7 = 3
                // empty and 7 full, 100% gives none empty, and 0 to 9% gives all ten empty. Above
                // 100% the count is negative, so every bar shows full.
                int displayedBatBars = MIN_BAR_HEIGHT - (percent / MIN_BAR_HEIGHT);
                for (int i = 0; i < MIN_BAR_HEIGHT; i++)
                {
                    LinearLayout newLinearLayout = _batteryStripLayout.GetChildAt(i + 1) as LinearLayout; //Starts at 1 since 0 is the number
                    // Children after the label that are missing or are not LinearLayouts are
                    // skipped.
                    if (newLinearLayout != null)
                    {
                        //Display as empty if all higher bars are 0%
                        if (i < displayedBatBars)
                        {
                            newLinearLayout.Background = ContextCompat.GetDrawable(this.Context, Resource.Drawable.smart_empty_battery_bg);
                        }
                        else
                        {
                            newLinearLayout.Background = ContextCompat.GetDrawable(this.Context, Resource.Drawable.smart_battery_bg);
                        }
                        
                    }
                }
            }           
        }
        private void InitTelemetryView()
        {
            int colorVal = Resource.Color.White;
            Color color = new Color(ContextCompat.GetColor(this.Context, colorVal));

            TextView percentStripTextView = new TextView(this.Context);
            // The label takes a 0.2 weight of the strip layout's height, the same share used below
            // when no measured label height exists yet.
            percentStripTextView.LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, 0, 0.2f);
            percentStripTextView.Text = _lastBatteryPercent.ToString();
            percentStripTextView.TextSize = 20.0f;
            percentStripTextView.Gravity = GravityFlags.Center;
            percentStripTextView.SetTextColor(color);
            _batteryStripLayout.AddView(percentStripTextView);

            //This is the actual height since _batteryStripLayout is WRAP_CONTENT
            int totalTelemetrySavedHeight = TotalViewHeight(_batteryStripLayout);

            //Starting values, otherwise we'll likely size the wrong way
            int realBatteryMarginTop = (int)this.Context.Resources.GetDimension(Resource.Dimension.BatteryMarginTop);
            // Fallback bar height, kept until a strip viewport over 100px is known.
            int realBarHeight = MIN_BAR_HEIGHT - realBatteryMarginTop;

            //Get a valid number for the percent layout height
            int measuredPercentTextHeight = this._labelHeight;
            if (measuredPercentTextHeight < 0 && totalTelemetrySavedHeight > 0)
            {
                // Before UpdateBattChargeStatus has run, _labelHeight is -1, so the label height
                // is estimated at 20% of the strip layout's current height.
                measuredPercentTextHeight = (int)(totalTelemetrySavedHeight * 0.2); //match set values if we can.
            }

            int viewportForBatteryBars = this._stripsHeight - measuredPercentTextHeight;

            //Now we can setup the bars properly
            if (viewportForBatteryBars > 0 && viewportForBatteryBars > 100) //Arbitrary number to make sure we have an actual size. We may want this to be lower but I didnt feel comfortable dropping lower than 100
            {
                // Splits the space under the label evenly over the bars, less each bar's top
                // margin. For example, 600px of strips and an 80px label give 520 / 10 = 52px
                // minus the margin. A viewport of 100px or less, or a negative one before any size
                // change, keeps the fallback.
                realBarHeight = (viewportForBatteryBars / MIN_BAR_HEIGHT) - realBatteryMarginTop;
            }

            // Every bar is built full, 160px wide and centred; ResetBatteryView then calls
            // UpdateBattChargeStatus to mark the empty ones.
            for (int i = 0; i < MIN_BAR_HEIGHT; i++)
            {
                LinearLayout newLinearLayout = new LinearLayout(this.Context);
                LinearLayout.LayoutParams currParams = new LinearLayout.LayoutParams(160, realBarHeight);
                currParams.Gravity = GravityFlags.CenterHorizontal;

                newLinearLayout.Background = ContextCompat.GetDrawable(this.Context, Resource.Drawable.smart_battery_bg);

                currParams.TopMargin = realBatteryMarginTop;
                newLinearLayout.LayoutParameters = currParams;

                _batteryStripLayout.AddView(newLinearLayout);
            }
        }

        private void InitNoTelemetryView()
        {
            LinearLayout linearLayout = new LinearLayout(this.Context);
            // A fixed 180 by 350px column holds the grey percentage, the NO DATA label and the
            // no-data image.
            LinearLayout.LayoutParams linearLayoutParams = new LinearLayout.LayoutParams(180, 350);
            linearLayoutParams.Gravity = GravityFlags.CenterHorizontal;
            linearLayout.LayoutParameters = linearLayoutParams;
            linearLayout.Orientation = Orientation.Vertical;

            TextView percentTextView = new TextView(this.Context);
            percentTextView.LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, 80);
            percentTextView.Gravity = GravityFlags.Center;
            percentTextView.SetTextColor(Color.Gray);
            percentTextView.TextSize = 23.0f;
            percentTextView.SetPadding(0, 5, 0, 5);
            percentTextView.Text = _lastBatteryPercent.ToString();
                linearLayout.AddView(percentTextView);

            TextView noDataTV = new TextView(this.Context);
            noDataTV.LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, 60);
            noDataTV.Text = "NO DATA";
            noDataTV.SetPadding(0, 5, 0, 5);
            noDataTV.Gravity = GravityFlags.Center;
            noDataTV.SetTextColor(Color.Gray);
            linearLayout.AddView(noDataTV);

            //Default to a sizeable number since we want a fixed size
            int measurementViewHeight = 200;
            // The strip layout was just cleared but still reports its height from the last layout
            // pass. Only when that height is positive is the image sized from _stripsHeight, or
            // from 60% of that height if no size change has run yet.
            int totalTelemetrySavedHeight = TotalViewHeight(_batteryStripLayout);
            if (totalTelemetrySavedHeight > 0)
            {
                measurementViewHeight = this._stripsHeight;
                if (measurementViewHeight < 0)
                {
                    measurementViewHeight = (int)(totalTelemetrySavedHeight * 0.6);
                }
            }

            ImageView noDataIV = new ImageView(this.Context);
            noDataIV.SetPadding(20, 0, 20, 0);
            noDataIV.LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, measurementViewHeight);
            noDataIV.SetScaleType(ImageView.ScaleType.FitXy);
            noDataIV.SetImageDrawable(ContextCompat.GetDrawable(this.Context, Resource.Drawable.smartbattery_nodata));
            linearLayout.AddView(noDataIV);

            _batteryStripLayout.AddView(linearLayout);
        }

        /// <summary>
        /// Rebuilds the panel like ResetBatteryView but does not reapply the percentage, so after a
        /// switch to telemetry every bar shows full until UpdateBattChargeStatus is next called.
        /// </summary>
        public void TelemetryStatusChanged()
        {
            if (!IsTelemetryActive)
            {
                _batteryStripLayout.RemoveAllViews();
                InitNoTelemetryView();
            }
            else
            {
                this._batteryStripLayout.RemoveAllViews();
                InitTelemetryView();
            }
        }

        
        public static int TotalViewHeight(View view)
        {
            int totalHeight = 0;

            if (view != null)
            {
                // Adds the view's vertical padding to its laid-out height; a null view counts as
                // 0.
                totalHeight = view.PaddingTop + view.PaddingBottom + view.Height;
            }

            return totalHeight;
        }
    }
}
