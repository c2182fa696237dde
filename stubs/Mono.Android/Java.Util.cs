// Stand-in for the Android host (Mono.Android): Java.Util, Java.Util.Regex and Java.Text.
using System.Globalization;

namespace Java.Util
{
    /// <summary>Settings read from "key=value" lines; lines starting with # or ! are comments.</summary>
    public class Properties : Java.Lang.Object
    {
        private readonly System.Collections.Generic.Dictionary<string, string> _values = new System.Collections.Generic.Dictionary<string, string>();

        public void Load(System.IO.Stream stream)
        {
            // Disposing the reader closes the caller's stream; java.util.Properties.load leaves it
            // open.
            using var reader = new System.IO.StreamReader(stream);
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                line = line.Trim();
                int split = line.IndexOfAny(new[] { '=', ':' });
                // A line without '=' or ':' is skipped here, where java.util.Properties keeps it
                // as a key, splitting at whitespace.
                if (line.Length == 0 || line[0] == '#' || line[0] == '!' || split < 0)
                    continue;
                _values[line.Substring(0, split).Trim()] = line.Substring(split + 1).Trim();
            }
        }

        public string GetProperty(string key) => _values.TryGetValue(key, out var value) ? value : null;

        public override string ToString() => "{" + string.Join(", ", System.Linq.Enumerable.Select(_values, p => $"{p.Key}={p.Value}")) + "}";
    }

    /// <summary>The device locale: English (United States).</summary>
    public sealed class Locale : Java.Lang.Object
    {
        private Locale(string name)
        {
            Culture = CultureInfo.GetCultureInfo(name);
        }

        public static Locale Default { get; } = new Locale("en-US");

        public string Language => Culture.TwoLetterISOLanguageName;

        internal CultureInfo Culture { get; }
    }

    /// <summary>A 128-bit id, as java.util.UUID.</summary>
    public sealed class UUID : Java.Lang.Object
    {
        private readonly System.Guid _value;

        private UUID(System.Guid value)
        {
            _value = value;
        }

        /// <summary>Parses the standard form; throws as Java does (IllegalArgumentException) on anything else.</summary>
        public static UUID FromString(string name)
        {
            if (!System.Guid.TryParseExact(name, "D", out var value))
                throw new System.ArgumentException("Invalid UUID string: " + name);
            return new UUID(value);
        }

        public override bool Equals(object obj) => obj is UUID other && other._value == _value;

        public override int GetHashCode() => _value.GetHashCode();

        public override string ToString() => _value.ToString("D");
    }
}

namespace Java.Util.Regex
{
    public sealed class Pattern : Java.Lang.Object
    {
        private Pattern(string regex)
        {
            Regex = new System.Text.RegularExpressions.Regex(regex);
        }

        internal System.Text.RegularExpressions.Regex Regex { get; }

        public static Pattern Compile(string regex) => new Pattern(regex);

        /// <summary>Whether the whole input matches.</summary>
        public Matcher Matcher(string input) => new Matcher(Regex.Match(input ?? "") is var m && m.Success && m.Length == (input ?? "").Length);
    }

    public sealed class Matcher : Java.Lang.Object
    {
        private readonly bool _matches;

        internal Matcher(bool matches)
        {
            _matches = matches;
        }

        public bool Matches() => _matches;
    }
}

namespace Java.Text
{
    public class ParseException : Java.Lang.Exception
    {
        public ParseException(string message) : base(message)
        {
        }
    }

    /// <summary>Number formatting in the default locale, grouped, with up to three decimals.</summary>
    public sealed class NumberFormat : Java.Lang.Object
    {
        private NumberFormat()
        {
        }

        public static NumberFormat Instance => new NumberFormat();

        public string Format(double value) => value.ToString("#,##0.###", Java.Util.Locale.Default.Culture);

        public Java.Lang.Number Parse(string text)
        {
            if (text == null || !double.TryParse(text.Trim(), NumberStyles.Number, Java.Util.Locale.Default.Culture, out var value))
                throw new ParseException($"Unparseable number: \"{text}\"");
            return new Java.Lang.Boxed(value);
        }
    }

    public sealed class DecimalFormatSymbols : Java.Lang.Object
    {
        private readonly Java.Util.Locale _locale;

        private DecimalFormatSymbols(Java.Util.Locale locale)
        {
            _locale = locale;
        }

        public static DecimalFormatSymbols GetInstance(Java.Util.Locale locale) => new DecimalFormatSymbols(locale);

        public char DecimalSeparator => _locale.Culture.NumberFormat.NumberDecimalSeparator[0];
    }
}
