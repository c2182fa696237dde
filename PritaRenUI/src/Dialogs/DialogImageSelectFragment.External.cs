namespace PritaRen.UI.Dialogs
{
    public partial class DialogImageSelectFragment
    {
        /// <summary>
        /// The import entry opens the system's image picker; the image picked comes back in
        /// OnActivityResult.
        /// </summary>
        private void HandleSelectExternalImageClicked()
        {
            LaunchSystemFilePicker();
        }
    }
}
