/*
 * Caches the warning text view of one warning row in its Tag.
 */
using Android.Widget;
using Java.Lang;

namespace PritaRen.UI.Adapters
{
    public class ViewHolderPopUp : Java.Lang.Object
    {
        public TextView WarningText { get; set; }
    }
}
