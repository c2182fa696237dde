// Stand-in for the Android host (Mono.Android): Android.Text and Android.Text.Method.
using System;
using System.Collections.Generic;
using Java.Lang;

namespace Android.Text
{
    public interface ISpanned : ICharSequence
    {
    }

    /// <summary>
    /// Checks text as it is put in a TextView: returns what to put instead of source[start..end)
    /// (replacing dest[dstart..dend)), or null to keep it.
    /// </summary>
    public interface IInputFilter
    {
        ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend);
    }

    public class InputFilterLengthFilter : Java.Lang.Object, IInputFilter
    {
        private readonly int _max;

        public InputFilterLengthFilter(int max)
        {
            _max = max;
        }

        public ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
        {
            int keep = _max - (dest.Length() - (dend - dstart));
            if (keep <= 0)
                return new Java.Lang.String("");
            if (keep >= end - start)
                return null;
            return new Java.Lang.String(source.SubSequence(start, start + keep));
        }
    }

    internal sealed class SpannedString : Java.Lang.Object, ISpanned
    {
        private readonly string _text;

        public SpannedString(string text)
        {
            _text = text ?? "";
        }

        public int Length() => _text.Length;

        public override string ToString() => _text;
    }

    [Flags]
    public enum InputTypes
    {
        Null = 0,
        ClassNumber = 2,
    }

    public class AfterTextChangedEventArgs : EventArgs
    {
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(IEnumerable<char> text, int start, int before, int after)
        {
            Text = text;
            Start = start;
            BeforeCount = before;
            AfterCount = after;
        }

        public IEnumerable<char> Text { get; }

        public int Start { get; }

        public int BeforeCount { get; }

        public int AfterCount { get; }
    }
}

namespace Android.Text.Method
{
    public interface IKeyListener
    {
    }

    /// <summary>Lets only the given characters be typed (there is no keyboard here to type with).</summary>
    public class DigitsKeyListener : Java.Lang.Object, IKeyListener
    {
        private DigitsKeyListener(string accepted)
        {
            Accepted = accepted;
        }

        internal string Accepted { get; }

        public static DigitsKeyListener GetInstance(string accepted) => new DigitsKeyListener(accepted);
    }
}
