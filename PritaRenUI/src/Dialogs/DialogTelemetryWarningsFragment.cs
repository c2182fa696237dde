/*
 * Dialog that lists telemetry warning messages and closes when the user acknowledges them. A tap
 * on the clear button, a list row or either layout, or a click of the model's configured
 * warning-clear trimmer, turns off on-screen telemetry warnings and dismisses the dialog with a
 * Cancel result. The message list may be supplied before or after the view exists, because
 * whichever of SetMessageList and FindViews runs second attaches the adapter. The trimmer
 * subscription made in OnCreateView is removed in OnDestroyView.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Graphics.Drawables;
using PritaRen.UI.Common;
using PritaRen.UI.AudioEvents;
using System;
using System.Collections.Generic;
using PritaRen.Core;
using _Microsoft.Android.Resource.Designer;
using static PritaRen.Core.Globals;
using PritaRen.Core.Models;
using PritaRen.UI.Adapters;

namespace PritaRen.UI.Dialogs
{
    public class DialogTelemetryWarningsFragment : BaseDialogFragment<DialogResultEventArgs>
	{
		LinearLayout _mainLayout;
		LinearLayout _warningListLayout;
		Button _clearButton;
		ListView _lineList;
		TelemetryWarningAdapter _adapter;
		MonitorStatus _monitor;
		SystemSettings _settings;

		public DialogTelemetryWarningsFragment() : base()
		{
		}

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			View view = inflater.Inflate(Resource.Layout.DialogTelemetryWarnings, container, false);
			_settings = IoC.Resolve<SystemSettings>();
			FindViews(view);
			RegisterEventHandlers(view);
			WireUpTrimmerClicked();
			return view;
		}

		public override void OnDestroyView()
		{
			base.OnDestroyView();
			if (_monitor != null)
			{
				// Detaches so monitor click events no longer reach this fragment once its view is
				// gone.
				_monitor.TrimmerClicked -= HandleTrimmerClicked;
			}
		}

		public void SetMessageList(List<string> msgList)
		{
			// A new adapter replaces any earlier list; before the view is created it is only
			// stored.
			_adapter = new TelemetryWarningAdapter(Activity, msgList);
			if (_lineList != null)
				_lineList.Adapter = _adapter;
		}

		private void FindViews(View view)
		{
			_mainLayout = view.FindViewById<LinearLayout>(Resource.Id.mainDialogLayout);
			_warningListLayout = view.FindViewById<LinearLayout>(Resource.Id.warningListLayout);
			_clearButton = view.FindViewById<Button>(Resource.Id.DialogClearButton);
			_lineList = view.FindViewById<ListView>(Resource.Id.attributeList);
			if (_adapter != null)
				_lineList.Adapter = _adapter;
		}

		private void RegisterEventHandlers(View view)
		{
			// All four targets share one handler, so a tap anywhere on the dialog acknowledges the
			// warnings.
			_clearButton.Click += (s, e) => { HandleClearEventAsync(); };
			_lineList.ItemClick += (s,e) => { HandleClearEventAsync(); };
			_warningListLayout.Click += (s, e) => { HandleClearEventAsync(); };
			_mainLayout.Click += (s, e) => { HandleClearEventAsync(); };
        }

        private void HandleClearEventAsync()
        {
			// Warnings are turned off before the dialog dismisses and reports Cancel.
			TelemetryWarningProcessor.DisableOnScreenTelemetryWarnings();
			DismissAndRaiseEvent(DialogResult.Cancel, new DialogResultEventArgs());
        }

		private void WireUpTrimmerClicked()
        {
			_monitor = IoC.Resolve<MonitorStatus>();
			_monitor.TrimmerClicked += HandleTrimmerClicked;
        }

        /// <summary>
        /// Acts only on a plain click of the configured clear trimmer; Trimmer.None means no clear
        /// trimmer is set, so nothing matches.
        /// </summary>
        private void HandleTrimmerClicked(object sender, ClickEventArgs e)
        {
		    // check to see if it's the warning clear button
            if ((_settings.CurrentModel.WarningClearButton != Trimmer.None) && (_settings.CurrentModel.WarningClearButton == e.Trimmer) && (e.ClickType == ClickType.Click))
            {
                // Queue this up so it can "catch up" and then run
                // but can't await the task
                Android.App.Application.SynchronizationContext.Post((_) =>
                {
					HandleClearEventAsync();
                }, null);
            }
        }
    }
}
