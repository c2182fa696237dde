/*
 * Shows a ranked list of up to twelve priority monitor lines. While the page is resumed, raw
 * datagrams from the telemetry logger singleton are handed to the global priority monitor. A 250
 * ms timer periodically posts to the UI thread, takes the monitor's line data, sorts it by count,
 * computes each shown line's percent and pushes it into the line controls. Resuming resets the
 * monitor and restarts the timer, and pausing stops both feeds. Destroying the view drops the
 * timer, so OnCreateView builds a new one.
 */
using System;
using System.Linq;
using System.Timers;

using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Util;

using PritaRen.UI.Views;

using PritaRen.Core;
using PritaRen.Core.RaceLogic;
using PritaRen.Core.Services;
using PritaRen.Core.ViewModels;

namespace PritaRen.UI.Pages;

[Android.Runtime.Register("pritaren.ui.fragments.TelemetryPriorityMonitorPage")]
public class TelemetryPriorityMonitorPage : DashboardPageBase<TelemetryPriorityMonitorPageViewModel>
{
  public TelemetryPriorityMonitorPage()
       : base(string.Empty)
  {
    Initialize();
  }

  public TelemetryPriorityMonitorPage(string jsonParams)
      : base(jsonParams)
  {
    Initialize();
  }

  /// <summary>
  /// Called from both constructors, and again from OnCreateView once OnDestroyView has cleared the
  /// timer. Both arrays hold twelve entries to match the twelve lines looked up in the layout.
  /// </summary>
  public void Initialize()
  {
    _lineLayouts = new LinearLayout[12];
    _lineControls = new PriorityMonitorLine[12];

    // A System.Timers.Timer raises Elapsed on a thread-pool thread, which is why the handler posts
    // its UI work.
    _timerUI = new System.Timers.Timer
    {
      Interval = 250,
      Enabled = false
    };
    _timerUI.Elapsed += TimerUI_Elapsed;
  }

  public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
  {
    base.OnCreateView(inflater, container, savedInstanceState);

    if (_timerUI == null)
    {
      Initialize();
    }

    // FindControls fills the arrays and UpdateShading colors the rows; both depend on this
    // layout's ids.
    MainView = inflater.Inflate(Resource.Layout.TelemetryPriorityMonitorPage, null);
    FindControls(MainView);
    UpdateShading(MainView);

    return MainView;
  }

  public override void OnResume()
  {
    base.OnResume();

    // Enable after onCreateView.
    _timerUI.Enabled = false;
    // Disabling and then re-enabling starts the 250 ms interval again from this moment.
    _timerUI.Interval = 250;
    _timerUI.Enabled = true;

    // The monitor is reset before the logger subscription below starts feeding it datagrams again.
    Globals.PriorityMon?.Reset();

    // Remove-then-add keeps a single subscription across repeated resumes.
    oLogger.PropertyChanged -= TelemetryLogger_PropertyChanged;
    oLogger.PropertyChanged += TelemetryLogger_PropertyChanged;
  }

  public override void OnPause()
  {
    base.OnPause();

    oLogger.PropertyChanged -= TelemetryLogger_PropertyChanged;

    if (_timerUI.Enabled)
    {
      _timerUI.Stop();
    }
  }

  public override void OnDestroyView()
  {
    base.OnDestroyView();

    if (_timerUI != null)
    {
      if (_timerUI.Enabled)
      {
        _timerUI.Stop();
      }

      // The handler is detached before the field is cleared, so the old timer no longer calls into
      // this page.
      _timerUI.Elapsed -= TimerUI_Elapsed;
      _timerUI.Enabled = false;
      // Clearing the field releases the timer; OnCreateView creates a new one if the view returns.
      _timerUI = null;
    }


    oLogger.PropertyChanged -= TelemetryLogger_PropertyChanged;
  }

  private void FindControls(View view)
  {
    _lineControls[0] = view.FindViewById<PriorityMonitorLine>(Resource.Id.Line1);
    _lineControls[1] = view.FindViewById<PriorityMonitorLine>(Resource.Id.Line2);
    _lineControls[2] = view.FindViewById<PriorityMonitorLine>(Resource.Id.Line3);
    _lineControls[3] = view.FindViewById<PriorityMonitorLine>(Resource.Id.Line4);
    _lineControls[4] = view.FindViewById<PriorityMonitorLine>(Resource.Id.Line5);
    _lineControls[5] = view.FindViewById<PriorityMonitorLine>(Resource.Id.Line6);
    _lineControls[6] = view.FindViewById<PriorityMonitorLine>(Resource.Id.Line7);
    _lineControls[7] = view.FindViewById<PriorityMonitorLine>(Resource.Id.Line8);
    _lineControls[8] = view.FindViewById<PriorityMonitorLine>(Resource.Id.Line9);
    _lineControls[9] = view.FindViewById<PriorityMonitorLine>(Resource.Id.Line10);
    _lineControls[10] = view.FindViewById<PriorityMonitorLine>(Resource.Id.Line11);
    _lineControls[11] = view.FindViewById<PriorityMonitorLine>(Resource.Id.Line12);

    _lineLayouts[0] = view.FindViewById<LinearLayout>(Resource.Id.light_row_0);
    _lineLayouts[1] = view.FindViewById<LinearLayout>(Resource.Id.dark_row_0);
    _lineLayouts[2] = view.FindViewById<LinearLayout>(Resource.Id.light_row_1);
    _lineLayouts[3] = view.FindViewById<LinearLayout>(Resource.Id.dark_row_1);
    _lineLayouts[4] = view.FindViewById<LinearLayout>(Resource.Id.light_row_2);
    _lineLayouts[5] = view.FindViewById<LinearLayout>(Resource.Id.dark_row_2);
    _lineLayouts[6] = view.FindViewById<LinearLayout>(Resource.Id.light_row_3);
    _lineLayouts[7] = view.FindViewById<LinearLayout>(Resource.Id.dark_row_3);
    _lineLayouts[8] = view.FindViewById<LinearLayout>(Resource.Id.light_row_4);
    _lineLayouts[9] = view.FindViewById<LinearLayout>(Resource.Id.dark_row_4);
    _lineLayouts[10] = view.FindViewById<LinearLayout>(Resource.Id.light_row_5);
    _lineLayouts[11] = view.FindViewById<LinearLayout>(Resource.Id.dark_row_5);
  }

  private void TimerUI_Elapsed(object sender, ElapsedEventArgs e)
  {
    // These three checks skip work when there is no monitor, when it is disabled, or when this
    // fragment's menu is not marked visible.
    if (Globals.PriorityMon == null)
    {
      return;
    }

    if (!Globals.PriorityMon.Enabled)
    {
      return;
    }

    if (!IsMenuVisible)
    {
      return;
    }

    try
    {
      //Post on the UI Thread
      Android.App.Application.SynchronizationContext.Post(_ =>
      {
        PriorityMonitorData[] lines = Globals.PriorityMon.GetLineData().ToArray();
        // At most twelve lines are displayed, even when the monitor returns more.
        int numLines = Math.Min(_lineControls.Length, lines.Count());

        if (Globals.PriorityMon == null)
        {
          return;
        }

        // Sort by count desc
        bool sorted = false;
        // Bubble sort in descending order of Count. The strict comparison never swaps equal
        // counts, so ties keep the monitor's order. Swaps store copies, so moved slots hold copies
        // rather than the monitor's own entries.
        while (!sorted)
        {
          sorted = true;

          for (int i = 0; i < lines.Length - 1; i++)
          {
            if (lines[i + 1].Count > lines[i].Count)
            {
              sorted = false;
              PriorityMonitorData temp = lines[i].Copy();
              lines[i] = lines[i + 1].Copy();
              lines[i + 1] = temp;
            }
          }
        }

        // Calculate Percent of times
        int total = 0;
        // The total covers only the displayed lines, so their percents share it; for example,
        // counts 6, 3 and 1 give 60, 30 and 10.
        for (int i = 0; i < numLines; i++)
        {
          total += lines[i].Count;
        }

        // When there are no counts at all, the divisor becomes 1 and every percent is 0 instead of
        // dividing by zero.
        if (total == 0)
        {
          total = 1;
        }

        for (int i = 0; i < numLines; i++)
        {
          // Integer arithmetic truncates; for example, counts 2 and 1 give 66 and 33, so the shown
          // percents can sum to less than 100.
          lines[i].Percent = lines[i].Count * 100 / total;
          _lineControls[i].UpdateUI(lines[i]);
        }
      }, null);
    }
    catch (Exception)
    {
    }
  }

  // Dark and light colors for Priority Monitor rows
  protected void SetRowShade(View view, int layoutId, bool isLight)
  {
    LinearLayout layout = view.FindViewById<LinearLayout>(layoutId);
    if (layout != null)
    {
      // A missing id is skipped, so the layout may leave out rows without failing.
      layout.SetBackgroundResource((isLight) ? _lightShade : _darkShade);
    }
  }

  protected void UpdateShading(View view)
  {
    SetRowShade(view, Resource.Id.light_row_0, true);
    SetRowShade(view, Resource.Id.light_row_1, true);
    SetRowShade(view, Resource.Id.light_row_2, true);
    SetRowShade(view, Resource.Id.light_row_3, true);
    SetRowShade(view, Resource.Id.light_row_4, true);
    SetRowShade(view, Resource.Id.light_row_5, true);

    SetRowShade(view, Resource.Id.dark_row_0, false);
    SetRowShade(view, Resource.Id.dark_row_1, false);
    SetRowShade(view, Resource.Id.dark_row_2, false);
    SetRowShade(view, Resource.Id.dark_row_3, false);
    SetRowShade(view, Resource.Id.dark_row_4, false);
    SetRowShade(view, Resource.Id.dark_row_5, false);
  }

  /// <summary>
  /// The event's sender carries the raw datagram bytes rather than the logger. Each datagram is
  /// passed to the priority monitor, whose counts the timer later reads.
  /// </summary>
  private void TelemetryLogger_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
  {
    if (sender != null)
    {
      byte[] datagram = (byte[])sender;
      Globals.PriorityMon?.Process(datagram);
    }
  }

  /// <summary>
  /// The logger singleton is fetched once per page instance and is used only for the subscription.
  /// </summary>
  TelemetryLogger oLogger = TelemetryLogger.GetInstance();

  private System.Timers.Timer _timerUI;
  /// <summary>
  /// FindControls fills this array with light and dark row layouts in alternating order.
  /// </summary>
  private LinearLayout[] _lineLayouts;
  private PriorityMonitorLine[] _lineControls;
  private int _lightShade = Resource.Color.ButtonDarkBkg;
  private int _darkShade = Resource.Color.themeDark;
}
