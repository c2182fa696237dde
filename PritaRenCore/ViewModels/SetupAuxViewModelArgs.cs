namespace PritaRen.Core.ViewModels
{
    /// <summary>
    /// The arguments the aux channel screen is opened with, as JSON: the aux channel to edit (1
    /// is the first).
    /// </summary>
    public class SetupAuxViewModelArgs
    {
        public int AuxChannelNum { get; set; }
    }
}
