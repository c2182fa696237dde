/*
 * Lists the states of a Bluetooth transfer dialog and three fixed message-type codes.
 */
using Android.Bluetooth;
using Android.OS;

namespace PritaRen.UI.Dialogs
{
    public enum BluetoothDialogUiStates
    {
        STATE_NO_BLUETOOTH_ERROR,

        STATE_RECEIVER_SEARCHING,

        STATE_RECEIVER_CONNECTING,

        STATE_RECEIVER_CONNECTED,

        STATE_RECEIVER_TRANSMIT_REQUEST,

        STATE_TRANSMITTER_SEARCHING,

        STATE_TRANSMITTER_CONNECTING,

        STATE_TRANSMITTER_TRANSMIT_REQUEST,

        STATE_TRANSMITTER_TRANSMITTING,

        STATE_TRANSMIT_FINISHED,

        /// <summary>
        /// STATE_INITIAL comes after the transfer states, so its value is 10, while a
        /// default-valued field holds STATE_NO_BLUETOOTH_ERROR (0).
        /// </summary>
        STATE_INITIAL,

        STATE_BLUETOOTH_PERMISSIONS_ERROR,

        STATE_TRANSMITTER_CANCELED,

    }

    public enum BluetoothMessageTypes
    {
        MESSAGE_STATE_CHANGE = 0,
        MESSAGE_WRITE = 1,
        MESSAGE_READ = 2
    }
}
