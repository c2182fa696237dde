/*
 * Hosts one resizable gauge panel as a dashboard page. The view is a ResizableGaugeLayout built
 * for the panel number given at construction. The page forwards resume, pause and view destruction
 * to that layout. While the layout reports edit mode during resizing, the dashboard's pager is
 * locked.
 */
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;

using PritaRen.Core.Models;
using PritaRen.Core.Services;

using PritaRen.UI.Fragments;
using PritaRen.UI.Views.Telemetry;
using PritaRen.Core.ViewModels;

namespace PritaRen.UI.Pages;

[Android.Runtime.Register("pritaren.ui.fragments.TelemetryGaugePanelPage")]
public class TelemetryGaugePanelPage : DashboardPageBase<TelemetryGaugePanelViewModel>
{
  /// <summary>
  /// The default of 1 is replaced by the number passed to either constructor.
  /// </summary>
  private readonly int GaugePanelNumber = 1;
  private ResizableGaugeLayout _layout;

  public TelemetryGaugePanelPage(int panelNumber) : base(string.Empty)
  {
    GaugePanelNumber = panelNumber;
  }

  public TelemetryGaugePanelPage(int panelNumber, string jsonParams) : base(jsonParams)
  {
    GaugePanelNumber = panelNumber;
  }

  public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
  {
    base.OnCreateView(inflater, container, savedInstanceState);

    _layout = new ResizableGaugeLayout(Activity, GaugePanelNumber)
    {
      LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent,
                                                       ViewGroup.LayoutParams.MatchParent)
    };

    _layout.PanelResizing += OnGaugePanelResizing;

    return _layout;
  }

  public override void OnResume()
  {
    base.OnResume();

    _layout.Resume();
  }

  public override void OnPause()
  {
    base.OnPause();

    _layout.Pause();
  }

  public override void OnDestroyView()
  {
    // Null-conditional because the layout exists only if OnCreateView has run.
    _layout?.Dispose();

    base.OnDestroyView();
  }

  private void OnGaugePanelResizing(object sender, bool isEditMode)
  {
    // Edit mode true locks the shared dashboard pager and false unlocks it, so pages cannot be
    // swiped while gauges are being resized.
    DashboardFragment._dashFragment._pager.Locked = isEditMode;
  }
}
