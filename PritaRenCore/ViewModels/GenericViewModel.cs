namespace PritaRen.Core.ViewModels
{
    /// <summary>
    /// View model of screens that keep no state of their own (factory test, compliance test,
    /// service menu).
    /// </summary>
    public class GenericViewModel : PritaRenViewModel
    {
    }
}
