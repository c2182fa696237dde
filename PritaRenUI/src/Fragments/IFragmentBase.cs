/*
 * Declares two parameterless hooks that implementers run when a fragment is added or removed.
 */
namespace PritaRen.UI.Fragments
{
    public interface IFragmentBase
    {
        void AddingFragment();
        void RemovingFragment();
    }
}
