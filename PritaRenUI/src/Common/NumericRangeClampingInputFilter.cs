/*
 * Android input filter that drops keystrokes that would leave the number outside a fixed range or
 * on the wrong side of the value in another EditText. FilterFormatted returns null to accept an
 * edit and an empty string to drop it.
 */
using System;

using Android.Text;
using Android.Widget;

using Java.Lang;

namespace PritaRen.UI.Common
{
    /// <summary>
    /// Numeric range input filter. Clamps input to the specified range while being entered.
    /// </summary>
    internal class NumericRangeClampingInputFilter : Java.Lang.Object, IInputFilter
    {
        private EditText _clampingControl;
        private bool _lessThan;
        private float _maxValue;
        private float _minValue;

        public NumericRangeClampingInputFilter(float minValue, float maxValue, EditText clampingControl, bool lessThan)
        {
            _minValue = minValue;
            _maxValue = maxValue;
            _lessThan = lessThan;
            _clampingControl = clampingControl;
        }

        public ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
        {
            // The text after the edit is rebuilt from dest before dstart, the new source, and dest
            // after dend; typing "3" at the end of "12" tests 123.
            string sourceString = dest.SubSequence(0, dstart);
            float parsedValue;

            string parsingSource = source.ToString();
            string remainder = "";

            if (dend < dest.Length())
            {
                remainder = dest.SubSequence(dend, dest.Length());
            }

            if (float.TryParse(sourceString + parsingSource + remainder, out parsedValue))
            {
                // Check to see if this is within the defined range.
                float clampingValue = GetClampingControlValue();

                // Positive values below the minimum pass, so they can be typed digit by digit.
                // When not lessThan, a value not above the other control is dropped once one more
                // digit would pass the maximum. With max 100 and other 50, "4" is kept and "40" is
                // dropped.
                if ((parsedValue >= 0 && parsedValue > _maxValue) || (parsedValue < 0 && parsedValue < _minValue) ||
                        (_lessThan && parsedValue >= clampingValue) ||
                        (!_lessThan && parsedValue <= clampingValue && parsedValue * 10 > _maxValue))
                {
                    return new Java.Lang.String("");
                }
            }

            return null;
        }

        /// <summary>
        /// With no control or unparseable text, returns MaxValue for lessThan and MinValue
        /// otherwise, so the relative check never rejects.
        /// </summary>
        private float GetClampingControlValue()
        {
            float curValue;
            if (_clampingControl == null ||
                !(float.TryParse(_clampingControl.Text, out curValue)))
            {
                if (_lessThan)
                {
                    return float.MaxValue;
                }
                return float.MinValue;
            }

            return curValue;
        }
    }
}
