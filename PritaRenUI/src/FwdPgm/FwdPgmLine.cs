/*
 * Holds the settings of one line and binds them to a row view. FwdPgmLineAdapter calls SetupView
 * for each visible row with the current page id. SetupView uses IsSelectable, IsTwoElementList and
 * IsPercentField to pick the label, value text, icons and backgrounds, and all of them read the
 * same stored _lineDetails.
 */
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using Java.Lang;
using PritaRen.Core;
using PritaRen.Core.FwdPgm;
using PritaRen.Core.Models;

using System;

namespace PritaRen.UI.FwdPgm
{
    /// <summary>
    /// FromPgm line information
    /// </summary>
    public class FwdPgmLine
    {
        /// <summary>
        /// Zeroed defaults: occupied is 0, so a line whose details were never set is hidden by
        /// SetupView.
        /// </summary>
        private STRU_LINE _lineDetails = new STRU_LINE
        {
            occupied = 0,
            modeSigned = 0,
            modeScroll = 0,
            modeOnExit = 0,
            modeUnits = 0,
            promptID = 0,
            variableID = 0,
            minValue = 0,
            maxValue = 0,
            defaultValue = 0,
            currentValue = 0
        };

        /// <summary>
        /// Represent line information
        /// </summary>
        public STRU_LINE LineDetails
        {
            get { return _lineDetails; }
            set
            {
                // Copies each of the eleven fields into a new STRU_LINE rather than keeping value
                // itself.
                _lineDetails = new STRU_LINE()
                {
                    occupied = value.occupied,
                    modeSigned = value.modeSigned,
                    modeScroll = value.modeScroll,
                    modeOnExit = value.modeOnExit,
                    modeUnits = value.modeUnits,
                    promptID = value.promptID,
                    variableID = value.variableID,
                    minValue = value.minValue,
                    maxValue = value.maxValue,
                    defaultValue = value.defaultValue,
                    currentValue = value.currentValue
                };
            }
        }

        

        /// <summary>
        /// True only when modeUnits is exactly 12 and the range holds two values: min 3 and max 4
        /// give true, while min 3 and max 5 give false. The whole modeUnits is compared, so 13,
        /// which SetupView masks to its case 12, returns false here.
        /// </summary>
        public bool IsTwoElementList()
        {
            bool result = false;
            if (_lineDetails.modeUnits == 12)
            {
                result = _lineDetails.maxValue == (_lineDetails.minValue + 1);
            }
            return result;
        }

        public bool IsSelectable(UInt16 pageId)
        {
            // Starts from true, so a modeUnits outside the listed cases stays selectable unless
            // the prompt check below clears it; the switch reads the unmasked modeUnits.
            bool result = true;

            switch (_lineDetails.modeUnits)
            {
                case 0:
                case 4:
                case 8:
                case 12:
                    // A numeric or list line whose range is a single value, such as min 7 and max
                    // 7, has nothing to choose.
                    if (_lineDetails.minValue == _lineDetails.maxValue)
                    {
                        result = false;
                    } 
                    break;
                // With pageId 5 and variableID 5, defaultValue 2 gives false and defaultValue 3
                // gives true; any variableID other than 5 gives true.
                case 28:   
                    //Selectable unless it is the page's own command line without bit 0 set in its default value.
                    result = (_lineDetails.variableID != pageId) || (_lineDetails.defaultValue & 0x01) == 1;
                    break;
                default:
                    break;
            }

            // The two prompt ids that SetupView shows as drive-mode labels are never selectable,
            // whatever the switch decided.
            if (_lineDetails.promptID == 32768
                || _lineDetails.promptID == 32769)
            {
                result = false; ;
            }
            return result;
        }

        /// <summary>
        /// Judges the range passed in, not _lineDetails. Ranges of 0 to 100, 125 or 150, and the
        /// symmetric ranges ±100, ±125 and ±150, count as percent; 0 to 99 or -100 to 125 do not.
        /// </summary>
        public bool IsPercentField(int minValue, int maxValue) 
        {
            if ((minValue == 0 && (maxValue == 100 || maxValue == 125 || maxValue == 150)) ||
                (minValue == -100 && maxValue == 100) ||
                (minValue == -125 && maxValue == 125) ||
                (minValue == -150 && maxValue == 150))
                return true;
            else
                return false;
        }

        public void SetupView(View view, UInt16 pageId)
        {
            try
            {
                LinearLayout mainLayout = view.FindViewById<LinearLayout>(Resource.Id.MainLayout);
                LinearLayout numLayout = view.FindViewById<LinearLayout>(Resource.Id.NumericLayout);
                ConstraintLayout selectableLayout = view.FindViewById<ConstraintLayout>(Resource.Id.SelectableLayout);
                TextView label = view.FindViewById<TextView>(Resource.Id.LineLabel);
                TextView value = view.FindViewById<TextView>(Resource.Id.LineValue);
                ImageView menu = view.FindViewById<ImageView>(Resource.Id.MenuDrawable);
                ImageView list = view.FindViewById<ImageView>(Resource.Id.ListDrawable);
                LinearLayout lineLayout = view.FindViewById<LinearLayout>(Resource.Id.LineLayout);

                Android.Util.TypedValue outValue = new Android.Util.TypedValue();
                view.Context.Theme.ResolveAttribute(Resource.Attribute.selectableItemBackground, outValue, true);

                var numImageId = Resource.Drawable.icon_blank;
                var listImageId = Resource.Drawable.icon_blank;
                var numbackdrop = Resource.Color.themeDark;
                var percentSuffix = IsPercentField(_lineDetails.minValue, _lineDetails.maxValue) ? "%" : "";

                mainLayout.Visibility = _lineDetails.occupied == 1 ? ViewStates.Visible : ViewStates.Gone;
                lineLayout.Visibility = ViewStates.Visible;
                if (_lineDetails.promptID == 32768)
                {
                    // The byte cast keeps the low eight bits, so currentValue 258 gives drive mode
                    // 2 and the label number 3.
                    byte driveMode = (byte)_lineDetails.currentValue;
                    string driveModeTranslation = view.Resources.GetString(Resource.String.DriveMode);
                    var driveModeString = $"{driveModeTranslation} {driveMode + 1}";
                    
                    var driveModes = Globals.IoC.Resolve<SystemSettings>().CurrentModel.DriveModes;
                    // Replaces the numbered label with the name of a model drive mode whose
                    // SortOrder equals that number. Without a break the last match wins, and with
                    // no match the numbered label stays.
                    foreach (DriveMode mode in driveModes)
                    {
                        if (mode.SortOrder == driveMode + 1)
                        {
                            driveModeString = mode.Name;
                        }
                    }
                    label.Text = driveModeString;
                    lineLayout.Visibility = ViewStates.Gone;
                }
                else if (_lineDetails.promptID == 32769)
                {
                    byte driveMode = (byte)_lineDetails.currentValue;
                    string driveModeTranslation = view.Resources.GetString(Resource.String.DriveMode);
                    label.Text = $"{driveModeTranslation} {driveMode + 1}";
                    lineLayout.Visibility= ViewStates.Gone;
                }
                else
                {
                    label.Text = FwdMsg.Message(view.Resources, _lineDetails.promptID);
                }


                // Masking with 0x1C keeps bits 2 to 4, so modeUnits 13 is handled as 12 and 29 as
                // 28. Any other result is logged by the default case and leaves the value text
                // unchanged.
                switch (_lineDetails.modeUnits & 0x1C)
                {
                    case 0:
                        value.Text = $"{_lineDetails.currentValue}{percentSuffix}";
                        numLayout.SetBackgroundResource(numbackdrop);
                        break;
                    case 4:
                        // Cases 4 and 8 format FwdPgmNumSplitter's Decimal with one and two
                        // decimal places respectively, adding the percent sign when the range
                        // qualifies.
                        FwdPgmNumSplitter number1 = new FwdPgmNumSplitter(_lineDetails.currentValue, 1);
                        value.Text = $"{number1.Decimal:F1}{percentSuffix}";
                        numLayout.SetBackgroundResource(numbackdrop);
                        break;
                    case 8:
                        FwdPgmNumSplitter number2 = new FwdPgmNumSplitter(_lineDetails.currentValue, 2);
                        value.Text = $"{number2.Decimal:F2}{percentSuffix}";
                        numLayout.SetBackgroundResource(numbackdrop);
                        break;
                    case 12:
                        // A list value shows the message for minValue plus currentValue: min 3
                        // with currentValue 1 shows message 4. The drop-up arrow appears only for
                        // selectable lists with more than two entries.
                        value.Text = $"{FwdMsgPD.Message(view.Resources, _lineDetails.currentValue + _lineDetails.minValue)}";
                        if (IsSelectable(pageId) && !IsTwoElementList())
                        {
                            listImageId = Resource.Drawable.material_icons_blackarrow_drop_up;
                        }
                        numLayout.SetBackgroundResource(numbackdrop);
                        break;
                    case 28:
                        lineLayout.Visibility = ViewStates.Gone;
                        // A command whose variableID differs from the page gets a chevron. The
                        // page's own command gets a transparent icon, and gets the grey border
                        // only if bit 0 of defaultValue is set.
                        bool selectCmd = _lineDetails.variableID != pageId;
                        bool selected = selectCmd || ((_lineDetails.defaultValue & 0x01) == 0x01);
                        numImageId = selectCmd ? Resource.Drawable.icon_chevron : Resource.Drawable.Transparent;
                        numLayout.SetBackgroundResource(selected ? Resource.Drawable.border_box_grey_unfilled : numbackdrop);
                        break;
                    default:
                        SollazaLogger.WriteLine($"Unknown Line Type: {_lineDetails.modeUnits & 0x1C}");
                        break;
                }

                // IsSelectable decides both the ripple versus dark backdrop and the orange border;
                // resource id 0 clears the line layout background.
                var menuItembackdrop = IsSelectable(pageId) ? outValue.ResourceId : numbackdrop;
                var layoutbackdrop = IsSelectable(pageId) ? Resource.Drawable.border_box_orange_unfilled : 0;

                menu.SetImageResource(numImageId);
                list.SetImageResource(listImageId);
                selectableLayout.SetBackgroundResource(menuItembackdrop);
                lineLayout.SetBackgroundResource(layoutbackdrop);
            }
            catch (System.Exception)
            {

            }
        }
        
    }
}
