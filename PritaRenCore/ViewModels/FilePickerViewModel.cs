namespace PritaRen.Core.ViewModels
{
    /// <summary>
    /// One entry of the file picker: a file, a folder, or a command with neither.
    /// </summary>
    public class FilePickerViewModel
    {
        public string Filename { get; set; }

        public string Path { get; set; }

        public bool IsFile { get; set; }

        public bool IsDirectory { get; set; }

        /// <summary>
        /// False for entries shown but not selectable.
        /// </summary>
        public bool IsAvailable { get; set; }
    }
}
