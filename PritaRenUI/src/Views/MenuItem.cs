/*
 * Base for menu entries: a cell layout id and code that fills the inflated cell.
 */
using Android.Views;
using Android.Widget;

namespace PritaRen.UI.Views
{
    public abstract class MenuItem
    {
        public abstract int CellLayoutResource { get; }
        public abstract void SetupView(View view);
    }
}
