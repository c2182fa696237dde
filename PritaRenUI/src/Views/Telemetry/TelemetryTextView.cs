/*
 * Shows one telemetry item as three lines: a bold title, a name, and a larger value. The
 * constructor looks up the sensor and display names by macro key and drops a name prefix that
 * repeats the title; the two transmitter voltage macros instead read the battery service.
 * ProcessTelemetry rebuilds the value text, truncates it to the width and redraws only on change.
 * OnSizeChanged splits the height among the lines, sizes the paints and truncates the strings that
 * OnDraw draws.
 */
using System.Reactive.Linq;

using Android.Content;
using Android.Graphics;
using Android.Util;

using static PritaRen.Core.Globals;
using PritaRen.Core.Models;
using PritaRen.Core.ViewModels;
using PritaRen.UI.AudioEvents;
using PritaRen.UI.Common;

using AColor = Android.Graphics.Color;
using Size = Android.Util.Size;
using Point = Android.Graphics.Point;

namespace PritaRen.UI.Views.Telemetry
{
    public class TelemetryTextView : TelemetryView
    {
        /// <summary>
        /// Set by Dispose; every override returns early once it is set.
        /// </summary>
        private bool _isDisposed;
        private string _valueText;
        private string _displayTitle;
        private string _displayName;
        private Point _namePoint;
        private Point _titlePoint;
        private Point _valuePoint;
        private Paint _namePaint;
        private Paint _titlePaint;
        private Paint _valuePaint;
        private TelemetryAttributes _attributes;

        private readonly string _nameText;
        private readonly string _titleText;
        private readonly int _minTextSize;
        private readonly int _maxTextSize;
        private readonly int _internalPadding;
        private readonly int _externalPadding;
        private readonly int _whiteSpace;
        private readonly bool _isBattery;
        private readonly bool _isPercent;
        private readonly string _macro;

        public TelemetryTextView(Context context, SensorConfigurationModel model) : base(context)
        {
            _externalPadding = (int)Resources.GetDimension(PritaRen.UI.Resource.Dimension.StandardMargin);
            _internalPadding = (int)Resources.GetDimension(PritaRen.UI.Resource.Dimension.padding);
            _minTextSize = (int)Resources.GetDimension(PritaRen.UI.Resource.Dimension.SmallerText);
            _maxTextSize = (int)Resources.GetDimension(PritaRen.UI.Resource.Dimension.DoubleStandardText);

            // Padding outside and inside on both top and bottom. Example: external 16 and internal
            // 8 give 48.
            _whiteSpace = 2 * _externalPadding + 2 * _internalPadding;
            // Leaves room for all three lines at the smallest text size.
            int minHeight = _whiteSpace + 3 * _minTextSize;

            MinimumSize = new Size(Common.Utils.dpToPx(133), minHeight);

            _titlePoint = new Point(_internalPadding, 0);
            _namePoint = new Point(_internalPadding, 0);
            _valuePoint = new Point(_internalPadding, 0);

            _namePaint = new Paint(PaintFlags.AntiAlias);
            _namePaint.Color = GetColor(_txtColor);
            _namePaint.TextSize = _minTextSize;

            _valuePaint = new Paint(PaintFlags.AntiAlias);
            _valuePaint.Color = GetColor(_txtColor);
            _valuePaint.TextSize = _minTextSize;

            _titlePaint = new Paint(PaintFlags.AntiAlias);
            _titlePaint.Color = GetColor(_txtColor);
            _titlePaint.SetTypeface(Typeface.Create(Typeface.Default, TypefaceStyle.Bold));

            _macro = model.MacroName;

            // This is a bit of a hack that converts the default BATT sensor into a battery 
            // power percent telemetry item.
            _isBattery = true;

            _attributes = TelemetryAttributes.GetInstance();

            var kvp = _attributes.GetValue(_macro);

            _titleText = Common.MacroUtils.GetSensorLangValue(kvp.SensorName);
            _nameText = Common.MacroUtils.GetSensorLangValue(kvp.DisplayName);

            _valueText = "";

            // Drops a title prefix from the name. Example: title "Temp" and name "Temp 1" leave "
            // 1", leading space kept; equal strings leave an empty name.
            if (_titleText.Equals(_nameText) || _nameText.StartsWith(_titleText))
            {
                _nameText = _nameText.Remove(0, _titleText.Length);
            }

            // These two macros replace the title with a string resource, and _isPercent picks the
            // format; any other macro turns battery mode off.
            if (_macro == "$TxVoltage")
            {
                _titleText = Resources.GetString(Resource.String.SensorLang_30776_82333);
                _isPercent = false;
            }
            else if (_macro == "$TxVoltagePercent")
            {
                _titleText = Resources.GetString(Resource.String.SensorLang_30776_82334);
                _isPercent = true;
            }
            else
            {
                _isBattery = false;
            }
        }

        protected override void Dispose(bool disposing)
        {
            _isDisposed = true;

            base.Dispose(disposing);
        }

        public override bool ProcessTelemetry()
        {
            bool hasChanged = false;

            // After disposal it reports no change and touches nothing.
            if (_isDisposed) return hasChanged;

            var kvp = _attributes.GetValue(_macro);

            string txt = _valueText;

            if (_isBattery)
            {
                // Resolves again on every call, so a battery service registered after construction
                // is picked up.
                InitializeBatteryService();

                if (_batterySvc != null)
                {
                    // Example: "85%" or "3.9V"; without a service, dashes keep the unit.
                    txt = _isPercent ? _batterySvc.CurrentPercent + "%" : _batterySvc.CurrentVoltage + "V";
                }
                else
                {
                    txt = _isPercent ? "---%" : "---V";
                }
            }
            else if (kvp.IsValid)
            {
                // Valid with a value: value, space, unit label; valid without a value: "---"
                // alone.
                txt = kvp.Value == null ? "---" : kvp.Value?.ToString() + " " + kvp.UnitShortLabel;
            }
            else
            {
                // Invalid: "---" directly followed by the unit label, no space, e.g. "---V".
                txt = "---" + kvp.UnitShortLabel;
            }

            // Truncated before comparing, so the comparison uses the string that will actually be
            // drawn.
            TruncateText(ref txt, _internalPadding, _valuePaint);

            if (!txt.Equals(_valueText))
            {
                _valueText = txt;

                hasChanged = true;
            }

            if (hasChanged) Invalidate();

            return hasChanged;
        }

        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            if (_isDisposed) return;

            // Splits the height left after padding 27/27/46 percent. Example: h 200 and whitespace
            // 48 leave 152, giving 41, 41 and 70.
            int nameHeight = (int)Math.Round((h - _whiteSpace) * 0.27);
            int titleHeight = (int)Math.Round((h - _whiteSpace) * 0.27);
            int valueHeight = (int)Math.Round((h - _whiteSpace) * 0.46);

            _width = w;
            _height = h;

            // DrawText y is the baseline, so each line's point sits at the bottom of its band.
            // Example: external 16 and internal 8 give 57, 106 and 184. Baselines use the sizes
            // before clamping.
            _titlePoint.Y = _externalPadding + nameHeight;
            _namePoint.Y = _titlePoint.Y + _internalPadding + titleHeight;
            _valuePoint.Y = _namePoint.Y + _internalPadding + valueHeight;

            // Only the title and name sizes are clamped to the min and max text size; the value
            // size is not.
            if (nameHeight < _minTextSize)
            {
                nameHeight = _minTextSize;
                titleHeight = _minTextSize;
            }
            else if (nameHeight > _maxTextSize)
            {
                nameHeight = _maxTextSize;
                titleHeight = _maxTextSize;
            }

            // Both variables are equal here, so the title and name share one size.
            _namePaint.TextSize = titleHeight;
            _valuePaint.TextSize = valueHeight;
            _titlePaint.TextSize = nameHeight;

            // Starts from the full strings, so a larger size can bring back text that an earlier,
            // narrower layout cut off.
            _displayName = _nameText;
            _displayTitle = _titleText;

            TruncateText(ref _displayTitle, _internalPadding, _titlePaint);
            TruncateText(ref _displayName, _internalPadding, _namePaint);
            // The value is cut in place; the next ProcessTelemetry rebuilds it from the source.
            TruncateText(ref _valueText, _internalPadding, _valuePaint);
        }

        protected override void OnDraw(Canvas canvas)
        {
            if (_isDisposed) return;

            base.OnDraw(canvas);

            canvas.DrawText(_displayTitle, _titlePoint.X, _titlePoint.Y, _titlePaint);
            canvas.DrawText(_displayName, _namePoint.X, _namePoint.Y, _namePaint);

            canvas.DrawText(_valueText, _valuePoint.X, _valuePoint.Y, _valuePaint);
        }
    }
}
