/*
 * Shows telemetry attributes in a grouped list, lets the user pick one and reports it through
 * DismissAndRaiseEvent. OnCreateView first builds the adapter in SetupList, then wires the
 * buttons, then highlights the attribute passed to the constructor; SetupList must come first
 * because _adapter stays null until it runs. A row click updates both _selectedAttribute and the
 * adapter's highlight. The buttons read _selectedAttribute only when pressed, so that field is the
 * state shared between list and buttons.
 */
using System.Collections.Generic;
using Android.OS;
using Android.Views;
using Android.Widget;
using PritaRen.Core.Telemetry;
using PritaRen.UI.AudioEvents;
using PritaRen.UI.Adapters;

namespace PritaRen.UI.Dialogs
{
    /// <summary>
    /// Carries the chosen attribute to the listener; if no row was clicked it is the value the
    /// dialog was opened with.
    /// </summary>
    public class DialogTeleAttributeSelectEventArgs : DialogResultEventArgs
    {
        public TeleAttributes SelectedAttribute { get; set; }
    }

    /// <summary>
    /// Dialog for picking one telemetry value from a grouped list. OK and Cancel both return the
    /// current selection.
    /// </summary>
    public class DialogTeleAttributeSelectFragment : BaseDialogFragment<DialogTeleAttributeSelectEventArgs>
    {
        /// <summary>
        /// Starts as the constructor argument and is replaced only by clicks on non-separator rows.
        /// </summary>
        private TeleAttributes _selectedAttribute;
        private ListView _lineList;
        private TelemetryDefaults _teleDefaults;
        /// <summary>
        /// Stays null until SetupList assigns it, which is why OnCreateView checks it before
        /// highlighting.
        /// </summary>
        private TelemetryItemAdapter _adapter = null;

        public DialogTeleAttributeSelectFragment(TeleAttributes selectedAttribute)
        {
            _selectedAttribute = selectedAttribute;
            // Display names for entries are read from this instance when GetLineListAdapter builds
            // the list.
            _teleDefaults = TelemetryDefaults.GetInstance();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.DialogTeleAttributeSelect, container, false);

            SetupList(view);
            WireUpOkCancelButtons(view);
            // The selection is marked by value on open, but by list position on click.
            if (_adapter != null)
            {
                _adapter.SetSelection(_selectedAttribute);
            }

            return view;
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
        }

        private void SetupList(View view)
        {
            _lineList = view.FindViewById<ListView>(Resource.Id.attributeList);
            _adapter = GetLineListAdapter();
            _lineList.Adapter = _adapter;
            // The position counts separator rows too, so it indexes the list exactly as
            // GetLineListAdapter built it.
            _lineList.ItemClick += (sender, args) => HandleListItemClicked(args.Position);
        }

        private TelemetryItemInfo NewListEntry(TeleAttributes attrib)
        {
            return new TelemetryItemInfo()
            {
                Attribute = attrib,
                DisplayName = _teleDefaults.GetDisplayName(attrib)
            };
        }

        /// <summary>
        /// Separators use Unknown as their attribute, which is how clicks on them are told apart
        /// and ignored.
        /// </summary>
        private TelemetryItemInfo NewListSeparator(string DisplayName)
        {
            return new TelemetryItemInfo()
            {
                Attribute = TeleAttributes.Unknown,
                DisplayName = DisplayName
            };
        }

        /// <summary>
        /// Entries appear in the order they are added here, each group under its separator.
        /// </summary>
        private TelemetryItemAdapter GetLineListAdapter()
        {
            // add to this to show in the list
            var allItems = new List<TelemetryItemInfo>();
            // With this order, position 0 is the "General" separator and position 1 is
            // SpeedCenterRear; a click at position 0 is ignored.
            allItems.Add(NewListSeparator("General"));
            allItems.Add(NewListEntry(TeleAttributes.SpeedCenterRear));
            allItems.Add(NewListEntry(TeleAttributes.TotalMotorPower));
            allItems.Add(NewListEntry(TeleAttributes.TotalPower));
            allItems.Add(NewListEntry(TeleAttributes.QtrMileTime));
            allItems.Add(NewListEntry(TeleAttributes.QtrMileSpeed));
            allItems.Add(NewListEntry(TeleAttributes.Total_DistanceToDate));

            allItems.Add(NewListSeparator("Drive Log"));
            allItems.Add(NewListEntry(TeleAttributes.Aux_1));
            allItems.Add(NewListEntry(TeleAttributes.Aux_2));

            allItems.Add(NewListSeparator("ESC"));
            allItems.Add(NewListEntry(TeleAttributes.CurrentESC));
            allItems.Add(NewListEntry(TeleAttributes.VoltageESC));
            allItems.Add(NewListEntry(TeleAttributes.ESC_Temp));

            allItems.Add(NewListSeparator("Smart Battery"));
            allItems.Add(NewListEntry(TeleAttributes.VoltageBattery));
            allItems.Add(NewListEntry(TeleAttributes.CurrentBattery));

            allItems.Add(NewListSeparator("GPS"));
            allItems.Add(NewListEntry(TeleAttributes.Latitude));
            allItems.Add(NewListEntry(TeleAttributes.Altitude));

            // The adapter receives the finished list, so entries added after this call would not
            // appear.
            var adapter = new TelemetryItemAdapter(this.Activity, allItems);
            return adapter;
        }

        private void WireUpOkCancelButtons(View view)
        {
            var okButton = view.FindViewById<Button>(Resource.Id.DialogOkButton);

            // The event args are created when the button is pressed, so they carry the latest
            // selection rather than the one at wiring time.
            okButton.Click += (sender, e) => DismissAndRaiseEvent(DialogResult.Ok, new DialogTeleAttributeSelectEventArgs()
            {
                SelectedAttribute = _selectedAttribute
            });

            var cancelButton = view.FindViewById<Button>(Resource.Id.DialogCancelButton);
            cancelButton.Click += (sender, e) => DismissAndRaiseEvent(DialogResult.Cancel, new DialogTeleAttributeSelectEventArgs()
            {
                SelectedAttribute = _selectedAttribute
            });
        }

        private void HandleListItemClicked(int position)
        {
            // The position maps back to the TelemetryItemInfo at the same index in the adapter's
            // list.
            var item = _adapter.GetItemAt(position);

            // Separator rows cannot be selected.
            if (item.Attribute == TeleAttributes.Unknown)
            {
                return;
            }

            // Only this field feeds the OK and Cancel results; the highlight below is purely
            // visual.
            _selectedAttribute = item.Attribute;
            // The highlight moves by list position, so it stays on the clicked row even when two
            // rows could share a display name.
            _adapter.SetSelection(position);
        }
    }
}
