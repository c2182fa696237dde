/*
 * Shows live GPS telemetry on a dashboard page. When the view is created, it caches unit labels
 * for the configured units mode, inflates the layout, looks up nine text views and fills them with
 * placeholders. While the page is resumed, it listens to the monitor status GPS change event. Each
 * valid packet posts a UI-thread update that picks US or metric values and formats them into the
 * text views. Pausing or destroying the view removes the subscription.
 */
using System;
using Android.Widget;
using Android.Views;
using Android.OS;
using PritaRen.Core.RaceLogic;
using PritaRen.UI.Common;
using System.Runtime.CompilerServices;
using PritaRen.Core.Models;
using PritaRen.Core.Services;
using PritaRen.Core;
using System.ComponentModel;
using PritaRen.Core.ViewModels;

namespace PritaRen.UI.Pages;

[Android.Runtime.Register ("pritaren.ui.fragments.TelemetryGPSPage")]
public class TelemetryGPSPage : DashboardPageBase<TelemetryGPSViewModel>
{
    public TelemetryGPSPage()
        : base( string.Empty )
    {
    }

    public TelemetryGPSPage( string jsonParams )
        : base( jsonParams )
    {
    }

    public override View OnCreateView( LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState )
    {
        base.OnCreateView( inflater, container, savedInstanceState );

        // The settings and the labels below are read once per view creation, so a change of units
        // mode only shows after the view is built again.
        _gpsSettings = ViewModel.CurrentModel.GPSTelemetrySettings;

        _degLabel = UnitsUtils.GetLabelShort( UnitType.Degree, _gpsSettings.UnitsMode );
        _distLabel = UnitsUtils.GetLabelShort( UnitType.Distance, _gpsSettings.UnitsMode );
        _speedLabel = UnitsUtils.GetLabelShort( UnitType.Speed, _gpsSettings.UnitsMode );
        _maxLabel = Resources.GetString( Resource.String.Label_Max );

        // FindControls must run before InitModule, because InitModule writes to the text views
        // that FindControls stores in the fields.
        MainView = inflater.Inflate( Resource.Layout.GPSModule, null );
        FindControls( MainView );
        InitModule();

        return MainView;
    }

    public override void OnResume()
    {
        base.OnResume();

        // Subscribing here, after OnCreateView has found the views, lets OnGPSUpdate write to
        // them.
        ResumeModule();
    }

    public override void OnPause()
    {
        // Unsubscribes before the base pause so that no new updates are queued while the page is
        // paused.
        PauseModule();

        base.OnPause();
    }

    public override void OnDestroyView()
    {
        // Removes the handler again in case the view is destroyed without a pause. For a standard
        // event, removing a handler that is not attached leaves the event unchanged.
        PauseModule();

        base.OnDestroyView();
    }

    protected void FindControls( View view )
    {
        _DisplayedSpeed = view.FindViewById<TextView>( Resource.Id.DisplayedSpeed );
        _DisplayedSpeedMax = view.FindViewById<TextView>( Resource.Id.DisplayedSpeedMax );
        _DisplayedHeading = view.FindViewById<TextView>( Resource.Id.DisplayedHeading );
        _DisplayedAltitude = view.FindViewById<TextView>( Resource.Id.DisplayedAltitude );
        _DisplayedDistance = view.FindViewById<TextView>( Resource.Id.DisplayedDistance );
        _DisplayedSatellites = view.FindViewById<TextView>( Resource.Id.DisplayedSatellites );
        _DisplayedTime = view.FindViewById<TextView>( Resource.Id.DisplayedTime );
        _DisplayedLatitude = view.FindViewById<TextView>( Resource.Id.DisplayedLatitude );
        _DisplayedLongitude = view.FindViewById<TextView>( Resource.Id.DisplayedLongitude );
    }

    public void InitModule()
    {
        // These placeholders stay until the first valid packet arrives. The max speed line keeps
        // its localized prefix.
        _DisplayedSpeed.Text = "---";
        _DisplayedSpeedMax.Text = _maxLabel + ": ---";
        _DisplayedHeading.Text = "---";
        _DisplayedAltitude.Text = "---";
        _DisplayedDistance.Text = "---";
        _DisplayedSatellites.Text = "---";
        _DisplayedTime.Text = "--:--:--";
        _DisplayedLatitude.Text = "---";
        _DisplayedLongitude.Text = "---";
    }

    public void ResumeModule()
    {
        // Removing the handler first keeps a single subscription when OnResume runs more than once
        // without a pause in between.
        ViewModel.MonitorStatus.GPSPropertyChanged -= OnGPSUpdate;
        ViewModel.MonitorStatus.GPSPropertyChanged += OnGPSUpdate;
    }

    public void PauseModule()
    {
        ViewModel.MonitorStatus.GPSPropertyChanged -= OnGPSUpdate;
    }

    private void OnGPSUpdate( object sender, PropertyChangedEventArgs args )
    {
        // Drops an event that arrives while another is being handled. The flag is cleared right
        // after the update is queued, so it covers only the check and the post, not the UI work.
        if( _isInEvent )
        {
            return;
        }

        _isInEvent = true;

        // The sender is taken to be the GPS packet itself. An invalid packet leaves the display as
        // it was.
        GPS pkt = sender as GPS;
        if( pkt.IsValid )
        {
            //Post on the UI Thread
            Android.App.Application.SynchronizationContext.Post( _ =>
            {
                // This runs on the UI thread and reads the packet's fields when the post executes,
                // not when the event fired.
                bool isMetric = _gpsSettings.UnitsMode == Units.Metric;

                // US values are the defaults, and metric values replace them. Heading, latitude
                // and longitude have a single form and use the degree label.
                double alt = pkt.altitude_US;
                double dist = pkt.distance_US;
                double speed = pkt.speed_US;
                double maxSpeed = pkt.Max_Speed_US;
                double course = pkt.course;
                double lat = pkt.latitude;
                double lon = pkt.longitude;

                if( isMetric )
                {
                    alt = pkt.altitude_Metric;
                    dist = pkt.distance_Metric;
                    speed = pkt.speed_Metric;
                    maxSpeed = pkt.Max_Speed_Metric;
                }

                // N2 gives two decimals; for example, 12.345 is shown as 12.35 followed by the
                // speed label.
                _DisplayedSpeed.Text = $"{speed:N2} {_speedLabel}";

                // Max speed is shown only once the packet reports a found speed; otherwise the
                // placeholder is written back.
                if( pkt.Found_Speed )
                {
                    _DisplayedSpeedMax.Text = $"{_maxLabel}: {maxSpeed:N2} {_speedLabel}";
                }
                else
                {
                    _DisplayedSpeedMax.Text = _maxLabel + ": ---";
                }

                _DisplayedHeading.Text = $"{course}{_degLabel}";
                _DisplayedAltitude.Text = $"{alt:N2} {_distLabel}";
                _DisplayedDistance.Text = $"{dist:N2} {_distLabel}";

                _DisplayedSatellites.Text = $"{pkt.numSats}";
                // Formats UTC_OFFSET as day, abbreviated month, year and 24-hour time with
                // seconds.
                _DisplayedTime.Text = $"{pkt.UTC_OFFSET:dd-MMM-yyyy HH:mm:ss}";

                _DisplayedLatitude.Text = $"{lat}{_degLabel}";
                _DisplayedLongitude.Text = $"{lon}{_degLabel}";

            }, null );
        }

        _isInEvent = false;
    }

    /// <summary>
    /// Reentrancy flag for OnGPSUpdate, set and cleared on the thread that raises the event.
    /// </summary>
    private bool _isInEvent;

    private TextView _DisplayedSpeed;
    private TextView _DisplayedSpeedMax;
    private TextView _DisplayedHeading;
    private TextView _DisplayedAltitude;
    private TextView _DisplayedDistance;
    private TextView _DisplayedSatellites;
    private TextView _DisplayedTime;
    private TextView _DisplayedLatitude;
    private TextView _DisplayedLongitude;
    /// <summary>
    /// Supplies the units mode for both the cached labels and the per-packet choice between US and
    /// metric values.
    /// </summary>
    private TelemetryGPSSettings _gpsSettings;

    private string _degLabel;
    private string _distLabel;
    private string _speedLabel;
    private string _maxLabel;
}
