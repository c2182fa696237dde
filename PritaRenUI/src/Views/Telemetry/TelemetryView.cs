/*
 * Base for telemetry views: holds the view size, a text color resource id and an optional battery
 * service, and gives subclasses color lookup and width-based text truncation. Subclasses implement
 * ProcessTelemetry to refresh their data and set MinimumSize.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;

using AndroidX.Core.Content;
using static PritaRen.Core.Globals;
using PritaRen.Core.Models;
using PritaRen.UI.Common;

using AColor = Android.Graphics.Color;
using Size = Android.Util.Size;

namespace PritaRen.UI.Views.Telemetry
{
    public abstract class TelemetryView : View
    {
        protected SystemSettings _settings;
        protected BatteryService _batterySvc;

        protected int _width;
        protected int _height;
        protected readonly Context _context;
        /// <summary>
        /// A color resource id, not a color value; GetColor resolves it against the context.
        /// </summary>
        protected int _txtColor;
        
        public abstract bool ProcessTelemetry();

        public Size MinimumSize { get; protected set; }

        public AColor TextColor { get { return GetColor(_txtColor); } }

        public TelemetryView(Context context) : base(context)
        {
            // Only this constructor resolves _settings.
            _settings = IoC.Resolve<SystemSettings>();

            _context = context;
            _width = 10;
            _height = 10;
            MinimumSize = null;
            _txtColor = PritaRen.UI.Resource.Color.White;

            InitializeBatteryService();
        }

        public TelemetryView(Context context, IAttributeSet attrset) : base(context, attrset)
        {
            _context = context;
            _width = 10;
            _height = 10;
            MinimumSize = null;
            _txtColor = PritaRen.UI.Resource.Color.White;

            InitializeBatteryService();
        }

        /// <summary>
        /// Leaves _batterySvc unchanged when no service is registered, so callers test it for null.
        /// </summary>
        protected void InitializeBatteryService()
        {
            if (IoC.IsRegistered(typeof(BatteryService)))
            {
                _batterySvc = IoC.Resolve<BatteryService>();
            }
        }

        protected AColor GetColor(int resource)
        {
            return new AColor(ContextCompat.GetColor(_context, resource));
        }

        protected Rect GetTextBounds(string text, Paint paint)
        {
            Rect bounds = new Rect();

            paint.GetTextBounds(text, 0, text.Length, bounds);

            return bounds;
        }

        /// <summary>
        /// Text wider than the width less padding on both sides is cut: three characters first,
        /// then one at a time, measuring with "..." appended until it fits. Example: width 200 and
        /// padding 8 allow 184 pixels. The result ends in "...".
        /// </summary>
        protected void TruncateText(ref string text, int padding, Paint paint)
        {
            // Zero width means no size yet, so the text is kept whole.
            if (_width == 0) return;

            int maxWidth = _width - (2 * padding);

            Rect bounds = GetTextBounds(text, paint);

            if (bounds.Width() > maxWidth)
            {
                int ignore = 3;
                string cleaned = text;

                while (bounds.Width() > maxWidth)
                {
                    // Stops when too few characters remain to remove, keeping what is left.
                    if (cleaned.Length - ignore < 0) break;

                    cleaned = cleaned.Substring(0, cleaned.Length - ignore);

                    string tmp = cleaned + "...";

                    ignore = 1;
                    bounds = GetTextBounds(tmp, paint);
                }

                text = cleaned + "...";
            }
        }
    }
}
