/*
 * Result data for the Bluetooth dialog; a receiver's OK fills modelJSON.
 */
namespace PritaRen.UI.Dialogs
{
    public class DialogBluetoothFragmentEventArgs : DialogResultEventArgs
    {
        public string modelJSON { get; set; }
    }
}
