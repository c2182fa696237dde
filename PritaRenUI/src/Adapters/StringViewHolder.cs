/*
 * Caches a string list row's text and layout views in its Tag.
 */
using Android.Widget;
using Java.Lang;

namespace PritaRen.UI.Adapters
{
    public class StringViewHolder : Java.Lang.Object
    {
        public TextView StringTextView { get; set; }
        public LinearLayout StringLayout { get; set; }
    }
}
