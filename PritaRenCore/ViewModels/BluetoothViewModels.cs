namespace PritaRen.Core.ViewModels
{
    /// <summary>
    /// View model of the Bluetooth permissions walkthrough (its activity and step pages), which
    /// keeps no state of its own.
    /// </summary>
    public class BluetoothViewModel : PritaRenViewModel
    {
    }
}
