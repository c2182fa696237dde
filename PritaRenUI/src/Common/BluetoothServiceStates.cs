namespace PritaRen.UI.Common
{
    /// <summary>
    /// The values are explicit integers, so code comparing raw state numbers keeps working if
    /// members are reordered.
    /// </summary>
    public enum BluetoothServiceStates
    {
        STATE_NONE = 0,       // we're doing nothing
        STATE_LISTEN = 1,     // now listening for incoming connections
        STATE_CONNECTING = 2, // now initiating an outgoing connection
        STATE_CONNECTED = 3  // now connected to a remote device
    }
}
