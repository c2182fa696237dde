/*
 * Base helper for a channel group screen: the constructor keeps the hosting fragment and range
 * labels, then finds the ChannelProps view in the inflated layout and hands it the fragment,
 * labels and view model.
 */
using Android.Views;
using PritaRen.Core;
using PritaRen.UI.Views;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace PritaRen.UI.Fragments;

public class ChannelGroupViewHelper
{
    protected Fragment View { get; private set; }
    protected string[] RangeLabels { get; private set; }

    public ChannelGroupViewHelper(Fragment view, View inflatedView, string[] rangeLabels, PritaRenViewModel viewModel)
    {
        View        = view;
        RangeLabels = rangeLabels;

        WireUpChannelPropsTabs(inflatedView, viewModel);
    }

    #region Setup Channel Props

    void WireUpChannelPropsTabs(View view, PritaRenViewModel viewModel)
    {
        var channelProps = view.FindViewById<ChannelProps>(Resource.Id.SetupChannelProps);
        channelProps.SetViewModel(View, RangeLabels, viewModel);
    }

    #endregion
    
    /// <summary>
    /// Does nothing here; derived helpers override it to refresh their own live values.
    /// </summary>
    public virtual void UpdateMonitorValues()
    { }
}
