/*
 * Dialog result event data adding a single string property, Foobar.
 */
namespace PritaRen.UI.Dialogs
{
    public class DialogBluetoothTestFragmentEventArgs : DialogResultEventArgs
    {
        public string Foobar { get; set; }
    }
}
