/*
 * Android input filter that drops keystrokes that would push the field's number out of a fixed
 * range, in integer or float mode chosen by the constructor. FilterFormatted dispatches to
 * HandleInteger or HandleFloat. Each rebuilds the text after the edit and returns null to accept
 * it or an empty string to drop it. Text that does not parse, such as a lone minus sign, is
 * accepted.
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
    internal class NumericRangeInputFilter : Java.Lang.Object, IInputFilter
    {
        /// <summary>
        /// Only the pair matching _isInteger is set; the other pair stays zero.
        /// </summary>
        private int _maxValueInt;
        private int _minValueInt;
        private float _maxValueFloat;
        private float _minValueFloat;
        private bool _isInteger;

        public NumericRangeInputFilter(int minValue, int maxValue)
        {
            _minValueInt = minValue;
            _maxValueInt = maxValue;
            _isInteger = true;
        }

        public NumericRangeInputFilter(float minValue, float maxValue)
        {
            _minValueFloat = minValue;
            _maxValueFloat = maxValue;
            _isInteger = false;
        }

        public ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
        {
            if (_isInteger)
            {
                return HandleInteger(source, dest, dstart, dend);
            }
            return HandleFloat(source, dest, dstart, dend);
        }

        private ICharSequence HandleFloat(ICharSequence source, ISpanned dest, int dstart, int dend)
        {
            // The candidate text is dest up to dstart, the inserted source, then dest from dend;
            // replacing the selected "4" in "140" with "9" tests 190.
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
                if ((parsedValue >= 0 && parsedValue > _maxValueFloat) || (parsedValue < 0 && parsedValue < _minValueFloat))
                {
                    return new Java.Lang.String("");
                }
            }

            return null;
        }

        private ICharSequence HandleInteger(ICharSequence source, ISpanned dest, int dstart, int dend)
        {
            string sourceString = dest.SubSequence(0, dstart);
            int parsedValue;
            string parsingSource = source.ToString();
            string remainder = "";   

            if (dend < dest.Length())
            {
                remainder = dest.SubSequence(dend, dest.Length());
            }

            // With min 10, typing the first digit "5" is accepted, so a range above 9 can be
            // entered digit by digit.
            if (int.TryParse(sourceString + parsingSource + remainder, out parsedValue))
            {
                // Check to see if this is within the defined range.
                if ((parsedValue >= 0 && parsedValue > _maxValueInt) || (parsedValue < 0 && parsedValue < _minValueInt))
                {
                    return new Java.Lang.String("");
                }
            }

            return null;
        }
    }
}
