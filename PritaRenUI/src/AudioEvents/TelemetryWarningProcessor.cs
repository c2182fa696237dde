/*
 * Checks incoming telemetry packets against the current model's enabled telemetry warnings. For
 * any warning whose value crosses its threshold, it queues an audio alert, and an on-screen
 * message when popups are on. ParseWarning drives the work. It resolves settings through Init and
 * reads each attribute's value. It then gates the warning by its repeat time and, for a few
 * power-on-only attributes, by a 10 second holdoff and a once-only check, before comparing the
 * value with the unit-converted threshold. The per-warning flags IsWarningCleared and
 * PowerOnCheckDone, together with the static holdoff state, carry memory between packets, and the
 * Reset and Disable methods rewrite that memory.
 */
using PritaRen.Core;
using PritaRen.Core.Audio;
using PritaRen.Core.Models;
using PritaRen.Core.Services;
using PritaRen.Core.Telemetry;
using PritaRen.Core.Utils;
using System;
using System.Collections.Generic;
using UnitType = PritaRen.Core.Services.UnitType;

namespace PritaRen.UI.AudioEvents
{
    public static class TelemetryWarningProcessor
    {
        // for slow down processing
        static bool scanComplete = true;

        //Power On warning configuration
        static bool powerOnHoldoff = true;
        /// <summary>
        /// Start of the 10 second power-on holdoff; ResetPowerOnCheck restarts it.
        /// </summary>
        static DateTime powerOnStart = DateTime.Now;

        /// <summary>
        /// Locked only in DisableOnScreenTelemetryWarnings.
        /// </summary>
        static object obj = new object();

        /// <summary>
        /// _settings and _monitor are set only by Init. DisableOnScreenTelemetryWarnings and
        /// GetProperValue therefore need ParseWarning or ResetPowerOnCheck to have run first.
        /// </summary>
        static SystemSettings _settings = null;
        static MonitorStatus _monitor = null;

        /// <summary>
        /// Removes every on-screen warning message and marks the warning each one belongs to as
        /// cleared. That warning then stays silent until its value leaves its triggering range and
        /// enters it again.
        /// </summary>
        public static void DisableOnScreenTelemetryWarnings()
        {
            lock (obj)
            {
                List<TelemetryWarning> enabledWarnings = _settings.CurrentModel.AudioEventSettings.EnabledWarnings();
                foreach (var item in ShowWarningOnScreen.GetInstance()._WarningMsgList.Values)
                {
                    // Item3 is read as an index into the enabled-warnings list, matching the i
                    // that ParseWarning passes to AddNewMessage. An index outside the current list
                    // is skipped.
                    if (item.Item3 >= 0 && item.Item3 < enabledWarnings.Count)
                    {
                        enabledWarnings[item.Item3].IsWarningCleared = true;
                    }
                }
                ShowWarningOnScreen.GetInstance()._WarningMsgList.Clear();
            }
        }

        /// <summary>
        /// Resolves the settings and monitor from the container on every call, so the currently
        /// registered instances are used.
        /// </summary>
        private static void Init()
        {
            _settings = PritaRen.Core.Globals.IoC.Resolve<SystemSettings>();
            _monitor = PritaRen.Core.Globals.IoC.Resolve<MonitorStatus>();
        }

        //to be called when device is disconnected
        public static void ResetPowerOnCheck()
        {
            Init();

            // Only the power-on-only warnings have their flags reset here. Restarting the holdoff
            // below makes them wait another 10 seconds before they are checked again.
            foreach (TelemetryWarning warning in _settings.CurrentModel.AudioEventSettings.TelemetryWarnings)
            {
                if (IsPowerOnOnly((TeleAttributes)warning.EventId))
                {
                    warning.IsWarningCleared = false;
                    warning.PowerOnCheckDone = false;
                }
            }
            powerOnHoldoff = true;
            powerOnStart = DateTime.Now;
        }

        /// <summary>
        /// Resets the power-on state first, then clears both flags on every warning, enabled or
        /// not, so each one can fire again.
        /// </summary>
        public static void ResetOnScreenTelemetryWarnings()
        {
            ResetPowerOnCheck();

            foreach (TelemetryWarning warning in _settings.CurrentModel.AudioEventSettings.TelemetryWarnings)
            {
                warning.IsWarningCleared = false;
                warning.PowerOnCheckDone = false;
            }
        }

        /// <summary>
        /// These attributes are checked once after the power-on holdoff rather than on every
        /// packet.
        /// </summary>
        static bool IsPowerOnOnly(TeleAttributes attrib)
        {

            switch (attrib)
            {
                case TeleAttributes.Tx_ThrottleLimitLevel:
                case TeleAttributes.Tx_MuleBatteryVoltage:
                case TeleAttributes.Tx_SwitchTwoBatteryVoltage:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Runs one scan over the enabled warnings for a packet, using the stored flags to decide
        /// which ones fire. Exceptions are logged and still end the scan.
        /// </summary>
        public static void ParseWarning(TelemetryPacket Tp)
        {
            Init();

            try
            {
                // A packet that arrives while a scan is still running is dropped, because
                // scanComplete stays false until that scan ends.
                if (scanComplete)
                {
                    scanComplete = false;

                    // Only warnings whose attribute is in this packet type's macro list, and whose
                    // content type is not None, are evaluated.
                    var macrosList = TelemetryAttributes.GetInstance().GetMacrosList(Tp.Type);

                    //command handling
                    List<TelemetryWarning> telemetryWarnings = _settings.CurrentModel.AudioEventSettings.EnabledWarnings();
                    for (int i = 0; i < telemetryWarnings.Count; i++)
                    {
                        TeleAttributes attribute = (TeleAttributes)telemetryWarnings[i].EventId;

                        if (macrosList.Contains(attribute) && telemetryWarnings[i].Content.type != AudioEventType.None)
                        {
                            var attrKeyValue = TelemetryAttributes.GetInstance().GetValueByEnum(attribute);
                            // The value must have no error flag, be valid and be non-null;
                            // otherwise the warning is skipped for this packet.
                            if (attrKeyValue.ErrFlag <= 0 && attrKeyValue.IsValid && attrKeyValue.Value != null)
                            {
                                if (IsPowerOnOnly(attribute))
                                {
                                    if (powerOnHoldoff)
                                    {
                                        // Example: after a reset at t=0, a packet at t=4 s skips
                                        // these warnings. The first packet at or after t=10 s
                                        // clears powerOnHoldoff, which stays cleared until the
                                        // next reset.
                                        if ((DateTime.Now - powerOnStart).TotalSeconds < 10)
                                        {
                                            //blocking this warning from being triggered until holdoff period expires
                                            continue;
                                        }
                                        else
                                        {
                                            powerOnHoldoff = false;
                                        }
                                    }
                                    // PowerOnCheckDone is set below for every evaluated warning. A
                                    // power-on-only warning is therefore evaluated once after the
                                    // holdoff and then skipped until a reset.
                                    if (telemetryWarnings[i].PowerOnCheckDone)
                                    {
                                        //blocking this warning from being triggered if the warning was already fired
                                        continue;
                                    }
                                }

                                double value = -1;
                                // A value that parses as neither a double nor an int ends up as 0,
                                // because TryParse writes 0 on failure.
                                if (!double.TryParse(attrKeyValue.Value.ToString(), out value))
                                {
                                    int intVal = -1;
                                    int.TryParse(attrKeyValue.Value.ToString(), out intVal);
                                    value = intVal;
                                }

                                //check repeat count 
                                DateTime timeSpan = DateTime.Now.Subtract(telemetryWarnings[i].LastTriggeredAt);
                                // Subtracting the stored time of day from now gives a DateTime.
                                // Second is only its seconds field, which ranges from 0 to 59.
                                int elapsedSeconds = timeSpan.Second;
                                int thresholdSeconds = telemetryWarnings[i].Trigger.RepeatTime;
                                // Because elapsedSeconds never exceeds 59, a repeat time of 60 is
                                // lowered to 59 so the check can still pass.
                                if (thresholdSeconds == 60)
                                {
                                    thresholdSeconds = 59;
                                }
                                if (elapsedSeconds >= thresholdSeconds)
                                {
                                    // With fromConfig true, the threshold goes through
                                    // GetProperValue's imperial-to-metric branch for the
                                    // attribute's units when the settings are not Metric.
                                    float threshold = GetProperValue((float)telemetryWarnings[i].Trigger.Threshold, true, attrKeyValue.Units);
                                    bool showOnScreen = ShowWarningOnScreen.GetInstance().IsPopupEnabled();

                                    if (attribute == TeleAttributes.RX_Amp)   // multiply current threshold by mule config
                                    {
                                        // Example: a threshold of 20 with 3 configured cells
                                        // becomes 60. With 0 or fewer cells the threshold is left
                                        // as it is.
                                        int NumMulesConfigured = _monitor.GetNumCells();
                                        if (NumMulesConfigured > 0)
                                        {
                                            //NOTE - Only fire RX_Amp warning if it's above NumMulesConfigured x Threshold
                                            threshold = threshold * NumMulesConfigured;
                                        }
                                    }

                                    //powerOnCheckdone defines if a POC related waring is fired since powerOnHoldoff is cleared
                                    telemetryWarnings[i].PowerOnCheckDone = true;

                                    // Each case fires on entering its range. With a RepeatTime of
                                    // 0, IsWarningCleared is set after firing and holds until the
                                    // value leaves the range. With a nonzero RepeatTime the flag
                                    // stays false, so the warning fires again whenever the repeat
                                    // check passes.
                                    switch (telemetryWarnings[i].Trigger.ComparableState)
                                    {
                                        case CompareableState.GreaterThan:
                                            // Example: with a threshold of 50 and RepeatTime 0, a
                                            // reading of 55 fires once and later readings of 55
                                            // stay silent. A reading of 45 clears the flag, so the
                                            // next reading above 50 fires again.
                                            if (value > threshold)
                                            {
                                                // prevent repeat trigger while in the same warning threshold
                                                if (!telemetryWarnings[i].IsWarningCleared)
                                                {
                                                    AudioEventProcessor.QueueInAudioEvent(telemetryWarnings[i].Content);

                                                    if (showOnScreen)
                                                    {
                                                        // The text before the first '$' in the content data
                                                        // serves as both the message key and the label. For
                                                        // example, label Temp with value 85 gives "Temp: 85
                                                        // " followed by the unit label.
                                                        string[] msgComponent = telemetryWarnings[i].Content.data.Split('$');
                                                        ShowWarningOnScreen.GetInstance().AddNewMessage(msgComponent[0], msgComponent[0] + ": " + value.ToString() + " " + attrKeyValue.UnitLabel, i);
                                                    }
                                                    if (thresholdSeconds == 0)
                                                    {
                                                        telemetryWarnings[i].IsWarningCleared = true;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                telemetryWarnings[i].IsWarningCleared = false;
                                            }
                                            break;
                                        case CompareableState.LessThan:
                                            if (value < threshold)
                                            {
                                                // prevent repeat trigger while in the same warning threshold
                                                if (!telemetryWarnings[i].IsWarningCleared)
                                                {
                                                    AudioEventProcessor.QueueInAudioEvent(telemetryWarnings[i].Content);

                                                    if (showOnScreen)
                                                    {
                                                        string[] msgComponent = telemetryWarnings[i].Content.data.Split('$');
                                                        ShowWarningOnScreen.GetInstance().AddNewMessage(msgComponent[0], msgComponent[0] + ": " + value.ToString() + " " + attrKeyValue.UnitLabel, i);
                                                    }
                                                    if (thresholdSeconds == 0)
                                                    {
                                                        telemetryWarnings[i].IsWarningCleared = true;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                telemetryWarnings[i].IsWarningCleared = false;
                                            }
                                            break;
                                        // Equals only queues the audio event; unlike the other two
                                        // cases, it adds no on-screen message.
                                        case CompareableState.Equals:
                                            if (value == threshold)
                                            {
                                                // prevent repeat trigger while in the same warning threshold
                                                if (!telemetryWarnings[i].IsWarningCleared)
                                                {
                                                    AudioEventProcessor.QueueInAudioEvent(telemetryWarnings[i].Content);

                                                    if (thresholdSeconds == 0)
                                                    {
                                                        telemetryWarnings[i].IsWarningCleared = true;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                telemetryWarnings[i].IsWarningCleared = false;
                                            }
                                            break;
                                    }
                                    // Stamped after every evaluation that passed the repeat check,
                                    // whether or not the warning fired.
                                    telemetryWarnings[i].LastTriggeredAt = DateTime.Now.TimeOfDay;
                                }
                            }
                        }

                    }
                }
                scanComplete = true;
            }
            catch (Exception ex)
            {
                SollazaLogger.WriteLine(ex.Message);
                // A failed scan ends too, so the next packet is scanned.
                scanComplete = true;
            }
        }


        /// <summary>
        /// In Metric mode, or for unit types other than LongDistance, Length, Depth and
        /// Temperature, the value is returned unchanged. Otherwise fromConfig true applies
        /// MilesToKM, FeetsToMeter or FahrenheitToCelsius, and false applies the reverse
        /// conversion.
        /// </summary>
        public static float GetProperValue(float value, bool fromConfig, UnitType type)
        {
            if (_settings.UnitsMode == Units.Metric)
            {
                return value;
            }
            else
            {
                switch (type)
                {
                    case UnitType.LongDistance:  //From MPH to KM/H
                        if (!fromConfig)
                            return (float)UnitConversion.KmToMiles(value);
                        else
                            return (float)UnitConversion.MilesToKM(value);
                    case UnitType.Length:
                    case UnitType.Depth: //feet to meter
                        {
                            if (!fromConfig)
                                return (float)UnitConversion.MeterToFeets(value);
                            else
                                return (float)UnitConversion.FeetsToMeter(value);
                        }
                    case UnitType.Temperature:   //C to F
                        if (!fromConfig)
                            return (float)UnitConversion.CelsiusToFahrenheit(value);
                        else
                            return (float)UnitConversion.FahrenheitToCelsius(value);
                    default:
                        {
                            return value;
                        }
                }
            }
        }
    }
}
