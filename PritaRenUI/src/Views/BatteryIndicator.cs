/*
 * Draws a battery icon whose fill follows the battery level, with a percent or voltage label on
 * top. Values come from a BatteryService resolved from the IoC container; if it isn't registered
 * when the constructor runs, OnFinishInflate and every OnDraw try again until it is. Each
 * BatteryLevelChanged event stores the new values, sets the clip level and requests a redraw. All
 * drawing happens in a 69-unit-wide space scaled to the view's width.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using PritaRen.Core.Models;
using PritaRen.UI.Common;
using Exception = System.Exception;
using PritaRen.Core;
using static PritaRen.Core.Globals;

namespace PritaRen.UI.Views
{
    public class BatteryIndicator : View
    {
        #region Vars

        BatteryService _batterySvc;
        VectorDrawable _background;
        ClipDrawable _fill;
        Paint _valueText;

        /// <summary>
        /// Chooses which stored value DrawTextValue prints; the setter invalidates so the change
        /// shows on the next draw.
        /// </summary>
        BatteryIndicatorDisplay _display = BatteryIndicatorDisplay.Percent;
        string _pctString, _voltString;
        /// <summary>
        /// The label baseline is drawn at this value plus 20 in the scaled space; it comes from the
        /// labelOffset attribute with a default of 15, giving 35.
        /// </summary>
        int _labelOffset;

        // storage for up to date values that populate labels and bar chart
        int _currentPercent = 0;
        double _currentVoltage = 0;

        public BatteryIndicatorDisplay DisplayType
        {
            get { return _display; }
            set { _display = value; Invalidate(); }
        }
        #endregion

        #region Construction/Destruction/Initialization
        public BatteryIndicator(Context context) :
                this(context, null)
        {
        }

        public BatteryIndicator(Context context, IAttributeSet attrs) : base(context,attrs)
        {
            this.GetResources();
            this.GetAttributeValues(context, attrs);
            this.InitializeBatteryService();
        }

        protected override void OnFinishInflate()
        {
            if (_batterySvc == null)
            {
                this.InitializeBatteryService();
            }

            base.OnFinishInflate();
        }

        /// <summary>
        /// Subscribes and then pushes the service's current values at once, so the view doesn't
        /// wait for the next level change to show real numbers.
        /// </summary>
        protected void InitializeBatteryService()
        {
            if (PritaRen.Core.Globals.IoC.IsRegistered(typeof(BatteryService)))
            {
                _batterySvc = PritaRen.Core.Globals.IoC.Resolve<BatteryService>();

                if (_batterySvc != null)
                {
                    _batterySvc.BatteryLevelChanged += HandleBatteryChanged;
                    HandleBatteryChanged(_batterySvc.CurrentPercent, _batterySvc.CurrentVoltage);
                }
            }
        }

        /// <summary>
        /// After unsubscribing, the next OnDraw resolves and subscribes again, because it treats a
        /// null service as not yet set up.
        /// </summary>
        public void DestroyView()
        {
            if (_batterySvc != null)
            {
                _batterySvc.BatteryLevelChanged -= HandleBatteryChanged;
                _batterySvc = null;
            }
        }

        /// <summary>
        /// ClipDrawable levels run from 0 to 10000, so a percent of 42 becomes 4200 and shows 42
        /// percent of the fill.
        /// </summary>
        private void HandleBatteryChanged(int p, double v)
        {
            _fill?.SetLevel(100 * p);
            _currentPercent = p;
            _currentVoltage = v;

            Invalidate();
        }

        /// <summary>
        /// Any failure is logged and the fields after the failing call stay unset.
        /// </summary>
        private void GetResources()
        {
            try
            {
                Resources.GetDrawable(Resource.Drawable.WidgetBatteryIndicatorBackground, Context.Theme);
                _background = (VectorDrawable)Resources.GetDrawable(Resource.Drawable.WidgetBatteryIndicatorBackground, Context.Theme);
                _fill = (ClipDrawable)Resources.GetDrawable(Resource.Drawable.WidgetBatteryIndicatorFill, Context.Theme);
                _valueText = new Paint()
                {
                    Color = Color.White,
                    TextSize = 23,
                    AntiAlias = true,
                    Dither = true,
                    TextAlign = Paint.Align.Center
                };
                _pctString = Resources.GetString(Resource.String.BatteryIndicatorPercentageFormat);
                _voltString = Resources.GetString(Resource.String.BatteryIndicatorVoltageFormat);
            }
            catch (Exception ex)
            {
                SollazaLogger.WriteLine("ERROR: " + ex.Message);
            }
        }

        private void GetAttributeValues(Context context, IAttributeSet attrs)
        {
            var attributes = context.Theme.ObtainStyledAttributes(attrs, Resource.Styleable.Battery, 0, 0);
            _labelOffset = attributes.GetInt(Resource.Styleable.Battery_labelOffset, 15);

            // A TypedArray has to be recycled once read so the platform can reuse it.
            attributes.Recycle();
        }
        #endregion

        #region Drawing
        protected override void OnDraw(Canvas canvas)
        {
            if (_batterySvc == null)
            {
                this.InitializeBatteryService();
            }

            // Width / 69 maps the 69-unit space onto the view: a 138 pixel wide view gives scale
            // 2, so the 7 to 62 bounds land at 14 to 124 pixels.
            float scale = Width / 69f;
            float scaleY = scale;

            canvas.Scale(scale, scaleY);
            DrawIndicator(canvas);
            DrawTextValue(canvas);
        }

        /// <summary>
        /// Background first, then the clipped fill on the same bounds, so the fill is painted over
        /// the outline.
        /// </summary>
        private void DrawIndicator(Canvas canvas)
        {
            _background.SetBounds(7, 0, 62, 24);
            _background.Draw(canvas);

            _fill.SetBounds(7, 0, 62, 24);
            _fill.Draw(canvas);
        }

        private void DrawTextValue(Canvas canvas)
        {
            if (_display == BatteryIndicatorDisplay.Percent)
            {
                // The x value 69 / 2 is also scaled by the canvas, so it lands at Width / 2 in
                // pixels.
                canvas.DrawText(string.Format(_pctString, _currentPercent), 69f / 2f, _labelOffset + 20, _valueText);
            }
            else
            {
                canvas.DrawText(string.Format(_voltString, _currentVoltage), 69f / 2f, _labelOffset + 20, _valueText);
            }
        }
        #endregion
    }
}
