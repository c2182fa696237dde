/*
 * Pages return an AndroidX Fragment and get parameterless callbacks for being shown and hidden.
 */
using AndroidX.Fragment.App;

namespace PritaRen.UI.Pages
{
    public interface IPageBase
    {
        Fragment GetFragment();
        void OnPageView();
        void OnPageHide();
    }
}
