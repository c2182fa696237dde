// Stand-in for the Android host (Mono.Android): Android.Content.Res.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;

namespace Android.Content.Res
{
    /// <summary>
    /// The app's assets: files under the Assets folder beside the program.
    /// </summary>
    public class AssetManager : Java.Lang.Object
    {
        public static string AssetsDirectory { get; set; } = System.IO.Path.Combine(System.AppContext.BaseDirectory, "Assets");

        public Stream Open(string fileName)
        {
            var path = System.IO.Path.Combine(AssetsDirectory, fileName);
            if (!File.Exists(path))
                throw new Java.IO.FileNotFoundException(fileName);
            return File.OpenRead(path);
        }
    }

    public class AssetFileDescriptor : Java.Lang.Object
    {
        internal AssetFileDescriptor(string name, long length)
        {
            FileDescriptor = new Java.IO.FileDescriptor(name);
            Length = length;
        }

        public Java.IO.FileDescriptor FileDescriptor { get; }

        /// <summary>
        /// Always 0 here; on Android a descriptor for a packaged resource gives the resource's
        /// offset within the package file.
        /// </summary>
        public long StartOffset => 0;

        public long Length { get; }
    }

    /// <summary>
    /// The app's resources, read at run time from the values XML, layouts and files that the
    /// resource designer assembly embeds; ids map to names through its ResourceConstant classes.
    /// </summary>
    public class Resources : Java.Lang.Object
    {
        internal Resources()
        {
        }

        /// <summary>
        /// This reads the app's own resources, while Android's system resources hold only the
        /// framework's.
        /// </summary>
        public static Resources System { get; } = new Resources();

        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();

        public class NotFoundException : Java.Lang.Exception
        {
            public NotFoundException(string message) : base(message)
            {
            }
        }

        /// <summary>A theme: the items of a style resource and of the styles it inherits from.</summary>
        public class Theme : Java.Lang.Object
        {
            internal string Style { get; set; }

            internal Resources Resources { get; set; }

            public bool ResolveAttribute(int resid, TypedValue outValue, bool resolveRefs)
            {
                var value = ResourceTable.StyleItem(Style, ResourceTable.EntryName(resid));
                if (value == null)
                    return false;
                if (value.StartsWith("@"))
                    outValue.ResourceId = ResourceTable.Reference(value);
                if (resolveRefs)
                    value = ResourceTable.Resolve(value);
                if (value.StartsWith("#"))
                    outValue.Data = ResourceTable.ParseColor(value).ToArgb();
                else if (int.TryParse(value, out var number))
                    outValue.Data = number;
                return true;
            }

            /// <summary>
            /// The default style attribute and default style resource are ignored here, as is the
            /// theme itself; Android falls back on them for attributes the element does not set.
            /// </summary>
            public TypedArray ObtainStyledAttributes(IAttributeSet set, int[] attrs, int defStyleAttr, int defStyleRes)
            {
                return new TypedArray(Resources, set, attrs);
            }
        }

        public string GetString(int id) => ResourceTable.Value("string", id);

        public string GetString(int id, params Java.Lang.Object[] formatArgs) => JavaFormatter.Format(GetString(id), formatArgs);

        public string GetText(int id) => GetString(id);

        public string[] GetStringArray(int id) => ResourceTable.Array(id).Select(ResourceTable.Resolve).ToArray();

        /// <summary>A dimension resource in pixels.</summary>
        public float GetDimension(int id) => ResourceTable.Dimension(ResourceTable.Value("dimen", id), DisplayMetrics);

        /// <summary>
        /// Math.Round rounds halves to even, so 2.5 gives 2, and 0.3 gives 0; Android rounds halves
        /// up, giving 3, and makes any non-zero size at least one pixel.
        /// </summary>
        public int GetDimensionPixelSize(int id) => (int)Math.Round(GetDimension(id));

        public int[] GetIntArray(int id) => ResourceTable.Array(id).Select(v => int.Parse(ResourceTable.Resolve(v), CultureInfo.InvariantCulture)).ToArray();

        /// <summary>
        /// The theme is ignored here; Android uses it to resolve theme attributes inside the
        /// drawable.
        /// </summary>
        public Drawable GetDrawable(int id, Theme theme) => ResourceTable.Drawable(id);

        public Drawable GetDrawable(int id) => ResourceTable.Drawable(id);

        public AssetManager Assets { get; } = new AssetManager();

        public System.IO.Stream OpenRawResource(int id) => new MemoryStream(ResourceTable.File("raw", ResourceTable.EntryName(id))
            ?? throw new NotFoundException($"Raw resource ID #0x{id:x}"));

        /// <summary>A raw resource, e.g. a sound; the descriptor carries its name ("raw/beep").</summary>
        public AssetFileDescriptor OpenRawResourceFd(int id)
        {
            var data = ResourceTable.File("raw", ResourceTable.EntryName(id))
                ?? throw new NotFoundException($"Resource ID #0x{id:x}");
            return new AssetFileDescriptor(ResourceName(id), data.Length);
        }

        public string GetResourceEntryName(int resid) => ResourceTable.EntryName(resid);

        /// <summary>
        /// The package is ignored here, and a full name such as "string/title" finds nothing,
        /// whereas Android accepts it.
        /// </summary>
        public int GetIdentifier(string name, string defType, string defPackage) => ResourceTable.Id(defType, name);

        internal string ResourceName(int id) => $"{ResourceTable.TypeName(id)}/{ResourceTable.EntryName(id)}";
    }

    /// <summary>The attributes of one layout element named by a styleable, with references resolved.</summary>
    public class TypedArray : Java.Lang.Object
    {
        private readonly Resources _resources;
        private readonly int[] _attrs;
        private readonly string[] _values;

        internal TypedArray(Resources resources, IAttributeSet set, int[] attrs)
        {
            _resources = resources;
            _attrs = attrs;
            _values = attrs.Select(id => set == null ? null : ResourceTable.AttributeValue(set, id)).ToArray();
        }

        private string Raw(int index) => index >= 0 && index < _values.Length ? _values[index] : null;

        private string Value(int index) => Raw(index) == null ? null : ResourceTable.Resolve(Raw(index));

        public string GetString(int index) => Value(index);

        public bool HasValue(int index) => Raw(index) != null;

        public float GetFloat(int index, float defValue) => Value(index) is string v ? float.Parse(v, CultureInfo.InvariantCulture) : defValue;

        public float GetDimension(int index, float defValue) => Value(index) is string v ? ResourceTable.Dimension(v, _resources.DisplayMetrics) : defValue;

        /// <summary>
        /// This rounds as GetDimensionPixelSize above does, with halves to even and without the
        /// one-pixel minimum that Android applies.
        /// </summary>
        public int GetDimensionPixelSize(int index, int defValue) => Value(index) is string v ? (int)Math.Round(ResourceTable.Dimension(v, _resources.DisplayMetrics)) : defValue;

        public Color GetColor(int index, int defValue) => Value(index) is string v ? ResourceTable.ParseColor(v) : new Color(defValue);

        public bool GetBoolean(int index, bool defValue) => Value(index) is string v ? bool.Parse(v) : defValue;

        public int GetInt(int index, int defValue)
        {
            var value = Value(index);
            if (value == null)
                return defValue;
            var symbols = ResourceTable.Exists(_attrs[index]) ? ResourceTable.AttributeSymbols(ResourceTable.EntryName(_attrs[index])) : null;
            if (symbols != null && !char.IsDigit(value[0]) && value[0] != '-')
                return value.Split('|').Aggregate(0, (all, name) => all | symbols[name.Trim()]);
            if (value.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                return Convert.ToInt32(value.Substring(2), 16);
            return int.Parse(value, CultureInfo.InvariantCulture);
        }

        public int GetInteger(int index, int defValue) => GetInt(index, defValue);

        /// <summary>
        /// A reference to an android: resource gives 0 here, not defValue; Android gives that
        /// framework resource's id.
        /// </summary>
        public int GetResourceId(int index, int defValue) => Raw(index) is string v && v.StartsWith("@") ? ResourceTable.Reference(v) : defValue;

        public Drawable GetDrawable(int index)
        {
            var raw = Raw(index);
            if (raw == null)
                return null;
            if (raw.StartsWith("@drawable/") || raw.StartsWith("@mipmap/"))
                return _resources.GetDrawable(ResourceTable.Reference(raw), null);
            return new ColorDrawable(ResourceTable.ParseColor(ResourceTable.Resolve(raw)));
        }

        /// <summary>
        /// Does nothing here; on Android the array goes back to a shared pool and must not be used
        /// after this call.
        /// </summary>
        public void Recycle()
        {
        }
    }

    /// <summary>
    /// Reads the resource designer assembly: ids by reflection over ResourceConstant, and the
    /// embedded Resources folders of the app (IXSurfaceApp) and of the UI (PritaRenUI);
    /// where both define a resource, the app's wins, as when Android merges a library's resources.
    /// </summary>
    internal static class ResourceTable
    {
        private const string DesignerAssembly = "_Microsoft.Android.Resource.Designer";
        private static readonly string[] Projects = { "IXSurfaceApp", "PritaRenUI" };
        private static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

        private static readonly Dictionary<string, string> ClassTypes = new Dictionary<string, string>
        {
            { "Layout", "layout" }, { "Id", "id" }, { "String", "string" }, { "Color", "color" },
            { "Drawable", "drawable" }, { "Mipmap", "mipmap" }, { "Array", "array" }, { "Dimension", "dimen" },
            { "Style", "style" }, { "Raw", "raw" }, { "Attribute", "attr" }, { "Menu", "menu" },
            { "Boolean", "bool" }, { "Integer", "integer" }, { "Xml", "xml" }, { "Animation", "anim" },
            { "Animator", "animator" }, { "Font", "font" }, { "Plurals", "plurals" },
        };

        private static readonly Dictionary<string, string> ValueTags = new Dictionary<string, string>
        {
            { "string", "string" }, { "color", "color" }, { "dimen", "dimen" }, { "integer", "integer" },
            { "bool", "bool" }, { "string-array", "array" }, { "integer-array", "array" }, { "array", "array" },
            { "style", "style" },
        };

        private static readonly object _lock = new object();
        private static Assembly _assembly;
        private static Dictionary<int, (string Type, string Name)> _byId;
        private static Dictionary<(string Type, string Name), int> _byName;
        private static Dictionary<(string Type, string Name), XElement> _values;
        private static Dictionary<string, Dictionary<string, int>> _symbols;

        private static void Load()
        {
            lock (_lock)
            {
                if (_byId != null)
                    return;
                _assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == DesignerAssembly)
                    ?? Assembly.Load(DesignerAssembly);
                var byId = new Dictionary<int, (string, string)>();
                var byName = new Dictionary<(string, string), int>();
                var constants = _assembly.GetType($"{DesignerAssembly}.ResourceConstant");
                foreach (var nested in constants.GetNestedTypes())
                {
                    if (!ClassTypes.TryGetValue(nested.Name, out var type))
                        continue;
                    foreach (var field in nested.GetFields(BindingFlags.Public | BindingFlags.Static))
                    {
                        if (field.FieldType != typeof(int))
                            continue;
                        int id = (int)field.GetValue(null);
                        byId[id] = (type, field.Name);
                        byName[(type, field.Name)] = id;
                    }
                }

                var values = new Dictionary<(string, string), XElement>();
                var symbols = new Dictionary<string, Dictionary<string, int>>();
                foreach (var project in Projects.Reverse())
                {
                    foreach (var file in ValueFiles(project))
                    {
                        using var stream = _assembly.GetManifestResourceStream(file);
                        foreach (var element in XDocument.Load(stream).Root.Elements())
                        {
                            var name = (string)element.Attribute("name");
                            var tag = element.Name.LocalName;
                            if (tag == "item" && element.Attribute("type") != null)
                                tag = (string)element.Attribute("type");
                            if (name != null && ValueTags.TryGetValue(tag, out var type))
                                values[(type, Identifier(name))] = element;
                            foreach (var attr in element.DescendantsAndSelf("attr").Where(a => a.Elements().Any()))
                                symbols[(string)attr.Attribute("name")] = attr.Elements().ToDictionary(
                                    e => (string)e.Attribute("name"), e => ParseInt((string)e.Attribute("value")));
                        }
                    }
                }
                _values = values;
                _symbols = symbols;
                _byName = byName;
                _byId = byId;
            }
        }

        /// <summary>
        /// The values folders, the default one first: those without a qualifier, then those whose
        /// qualifiers name no language other than English.
        /// </summary>
        private static IEnumerable<string> ValueFiles(string project)
        {
            var prefix = $"res/{project}/";
            return _assembly.GetManifestResourceNames()
                .Where(n => n.StartsWith(prefix) && n.EndsWith(".xml"))
                .Select(n => (Name: n, Folder: n.Substring(prefix.Length).Split('/')[0]))
                .Where(f => f.Folder == "values" || (f.Folder.StartsWith("values-")
                    && f.Folder.Split('-').Skip(1).All(q => q == "en" || !Regex.IsMatch(q, "^([a-z]{2}|r[A-Z]{2})$"))))
                .OrderBy(f => f.Folder.Length)
                .Select(f => f.Name);
        }

        private static string Identifier(string name) => Regex.Replace(name, "[^A-Za-z0-9_]", "_");

        private static int ParseInt(string text) => text.StartsWith("0x", StringComparison.OrdinalIgnoreCase)
            ? (int)Convert.ToUInt32(text.Substring(2), 16)
            : int.Parse(text, CultureInfo.InvariantCulture);

        public static string EntryName(int id)
        {
            Load();
            return _byId.TryGetValue(id, out var entry) ? entry.Name : throw new Resources.NotFoundException($"Unable to find resource ID #0x{id:x}");
        }

        public static string TypeName(int id)
        {
            Load();
            return _byId.TryGetValue(id, out var entry) ? entry.Type : throw new Resources.NotFoundException($"Unable to find resource ID #0x{id:x}");
        }

        public static bool Exists(int id)
        {
            Load();
            return _byId.ContainsKey(id);
        }

        /// <summary>The id of a resource by type and name, or 0 when there is none (as getIdentifier).</summary>
        public static int Id(string type, string name)
        {
            Load();
            return _byName.TryGetValue((type, Identifier(name)), out var id) ? id : 0;
        }

        /// <summary>The id a reference such as "@string/x", "@+id/x" or "@android:color/white" names.</summary>
        public static int Reference(string reference)
        {
            var match = Regex.Match(reference, "^@\\+?(android:)?([a-z-]+)/(.+)$");
            if (!match.Success || match.Groups[1].Success)
                return 0;
            return Id(match.Groups[2].Value, match.Groups[3].Value);
        }

        private static XElement Element(string type, string name)
        {
            Load();
            return _values.TryGetValue((type, Identifier(name)), out var element) ? element : null;
        }

        public static string Value(string type, int id)
        {
            var name = EntryName(id);
            var element = Element(type, name) ?? throw new Resources.NotFoundException($"{type} resource ID #0x{id:x} ({name})");
            return Resolve(type == "string" ? UnescapeString(element) : element.Value.Trim());
        }

        public static string[] Array(int id)
        {
            var element = Element("array", EntryName(id)) ?? throw new Resources.NotFoundException($"Array resource ID #0x{id:x}");
            return element.Elements("item").Select(e => e.Value.Trim()).ToArray();
        }

        /// <summary>Follows value references ("@string/x", "@color/x", ...) to the plain value.</summary>
        public static string Resolve(string value)
        {
            for (int depth = 0; depth < 16 && value != null && value.StartsWith("@"); depth++)
            {
                var match = Regex.Match(value, "^@(android:)?([a-z]+)/(.+)$");
                if (!match.Success)
                    return value;
                var type = match.Groups[2].Value;
                var name = match.Groups[3].Value;
                if (match.Groups[1].Success)
                    return type == "color" ? AndroidColor(name) : value;
                if (!ValueTags.ContainsKey(type) || type == "array" || type == "style")
                    return value;
                var element = Element(type, name) ?? throw new Resources.NotFoundException($"Resource not found: {value}");
                value = type == "string" ? UnescapeString(element) : element.Value.Trim();
            }
            return value;
        }

        /// <summary>
        /// Only these three framework colours are known here; Android defines many more, and the
        /// others throw here.
        /// </summary>
        private static string AndroidColor(string name) => name switch
        {
            "white" => "#FFFFFFFF",
            "black" => "#FF000000",
            "transparent" => "#00000000",
            _ => throw new Resources.NotFoundException($"@android:color/{name}"),
        };

        /// <summary>Android's rules for string values: quotes keep spaces, backslash escapes.</summary>
        private static string UnescapeString(XElement element)
        {
            var text = element.Value;
            var result = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '\\' && i + 1 < text.Length)
                {
                    char next = text[++i];
                    result.Append(next switch { 'n' => '\n', 't' => '\t', _ => next });
                }
                else if (c == '"')
                    quoted = !quoted;
                else if (!quoted && char.IsWhiteSpace(c))
                {
                    if (result.Length > 0 && result[result.Length - 1] != ' ')
                        result.Append(' ');
                }
                else
                    result.Append(c);
            }
            return quoted ? result.ToString() : result.ToString().Trim();
        }

        public static Color ParseColor(string value)
        {
            if (value.StartsWith("#") && (value.Length == 4 || value.Length == 5))
                value = "#" + string.Concat(value.Substring(1).Select(c => new string(c, 2)));
            return Color.ParseColor(value);
        }

        /// <summary>A dimension in pixels: "12dp", "14sp", "3px" or a reference to one.</summary>
        public static float Dimension(string value, DisplayMetrics metrics)
        {
            var match = Regex.Match(Resolve(value), "^(-?[0-9.]+)(dp|dip|sp|px)?$");
            float number = float.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture);
            // sp is scaled by Density alone, like dp; Android scales it by the user's font size
            // setting as well.
            return match.Groups[2].Value == "px" || match.Groups[2].Value == "" ? number : number * metrics.Density;
        }

        /// <summary>The value of an item in a style or the styles it inherits, or null.</summary>
        public static string StyleItem(string style, string attribute)
        {
            while (style != null)
            {
                var element = Element("style", style);
                if (element == null)
                    return null;
                var item = element.Elements("item").FirstOrDefault(e => ((string)e.Attribute("name"))?.Split(':').Last() == attribute);
                if (item != null)
                    return item.Value.Trim();
                var name = (string)element.Attribute("name");
                var parent = (string)element.Attribute("parent");
                style = parent != null ? parent.Replace("@style/", "") : name.Contains('.') ? name.Substring(0, name.LastIndexOf('.')) : null;
            }
            return null;
        }

        /// <summary>The enum or flag values an attribute declares, by name, or null.</summary>
        public static Dictionary<string, int> AttributeSymbols(string attribute)
        {
            Load();
            return _symbols.TryGetValue(attribute, out var symbols) ? symbols : null;
        }

        /// <summary>
        /// The raw value an element gives the app attribute with this id (named through
        /// ResourceConstant.Attribute), in any non-android namespace.
        /// </summary>
        public static string AttributeValue(IAttributeSet set, int id)
        {
            var name = EntryName(id);
            if (!(set is XmlAttributeSet xml))
                return set.GetAttributeValue("http://schemas.android.com/apk/res-auto", name);
            var element = xml.Element;
            return element.Attributes().FirstOrDefault(a => a.Name.Namespace != AndroidNs && a.Name.Namespace != XNamespace.None && a.Name.LocalName == name)?.Value;
        }

        /// <summary>An embedded resource file of a type folder ("layout", "raw", "drawable"...), or null.</summary>
        public static byte[] File(string type, string name)
        {
            Load();
            foreach (var project in Projects)
            {
                var prefix = $"res/{project}/";
                var file = _assembly.GetManifestResourceNames().FirstOrDefault(n => n.StartsWith(prefix)
                    && n.Substring(prefix.Length).Split('/')[0].Split('-')[0] == type
                    && Identifier(System.IO.Path.GetFileName(n).Split('.')[0]) == name);
                if (file != null)
                {
                    using var stream = _assembly.GetManifestResourceStream(file);
                    using var memory = new MemoryStream();
                    stream.CopyTo(memory);
                    return memory.ToArray();
                }
            }
            return null;
        }

        public static XDocument Layout(int id)
        {
            var data = File("layout", EntryName(id)) ?? throw new Resources.NotFoundException($"Layout resource ID #0x{id:x}");
            using var stream = new MemoryStream(data);
            return XDocument.Load(stream);
        }

        /// <summary>The drawable a resource id names: a colour resource gives a ColorDrawable.</summary>
        public static Drawable Drawable(int id)
        {
            var type = TypeName(id);
            if (type == "color")
                return new ColorDrawable(ParseColor(Value("color", id)));
            var data = File(type, EntryName(id)) ?? throw new Resources.NotFoundException($"Drawable resource ID #0x{id:x}");
            bool png = data.Length >= 24 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G';
            if (!png && data.Length > 0 && data[0] == '<')
            {
                switch (XDocument.Load(new MemoryStream(data)).Root.Name.LocalName)
                {
                    case "vector":
                        return new VectorDrawable(id);
                    case "clip":
                        return new ClipDrawable(id);
                }
            }
            return new Drawable(id,
                png ? (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19] : -1,
                png ? (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23] : -1);
        }
    }

    /// <summary>Android's format strings (java.util.Formatter): %s, %d, %f, %x, %1$s, %.1f, %%, %n.</summary>
    internal static class JavaFormatter
    {
        private static readonly Regex Spec = new Regex("%(\\d+\\$)?([-#+ 0,(]*)(\\d+)?(\\.\\d+)?([sSdfxXc%n])");

        public static string Format(string format, Java.Lang.Object[] args)
        {
            int next = 0;
            var culture = Java.Util.Locale.Default.Culture;
            return Spec.Replace(format, m =>
            {
                var conversion = m.Groups[5].Value[0];
                if (conversion == '%')
                    return "%";
                if (conversion == 'n')
                    return "\n";
                int index = m.Groups[1].Success ? int.Parse(m.Groups[1].Value.TrimEnd('$')) - 1 : next++;
                var arg = args[index];
                object value = arg is Java.Lang.Boxed boxed ? boxed.Value : arg?.ToString();
                var flags = m.Groups[2].Value;
                string text = conversion switch
                {
                    's' or 'S' => arg == null ? "null" : arg.ToString(),
                    'c' => Convert.ToChar(value).ToString(),
                    'd' => Convert.ToInt64(value, culture).ToString(flags.Contains(',') ? "#,0" : "0", culture),
                    'x' or 'X' => Convert.ToInt64(value, culture).ToString(conversion.ToString(), culture),
                    _ => Convert.ToDouble(value, culture).ToString((flags.Contains(',') ? "#,0." : "0.")
                        + new string('0', m.Groups[4].Success ? int.Parse(m.Groups[4].Value.Substring(1)) : 6), culture).TrimEnd('.'),
                };
                if (conversion == 'S')
                    text = text.ToUpperInvariant();
                if (flags.Contains('+') && conversion != 's' && !text.StartsWith("-"))
                    text = "+" + text;
                int width = m.Groups[3].Success ? int.Parse(m.Groups[3].Value) : 0;
                if (flags.Contains('-'))
                    return text.PadRight(width);
                if (flags.Contains('0') && !text.StartsWith("-"))
                    return text.PadLeft(width, '0');
                return text.PadLeft(width);
            });
        }
    }

    /// <summary>The attributes of one element of a layout, as the inflater passes them to views.</summary>
    internal sealed class XmlAttributeSet : Java.Lang.Object, IAttributeSet
    {
        public XmlAttributeSet(XElement element)
        {
            Element = element;
        }

        public XElement Element { get; }

        public string GetAttributeValue(string namespaceUri, string attribute) =>
            Element.Attribute(XName.Get(attribute, namespaceUri ?? ""))?.Value;
    }
}
