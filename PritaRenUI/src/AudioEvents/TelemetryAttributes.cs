/*
 * Holds one shared instance that answers requests for a telemetry attribute, given either as a
 * macro name string or as a TeleAttributes value, with a TelemetryAttributeKeyValue result. That
 * result carries the US and metric values, the unit type, a validity flag and an error flag with a
 * message. GetInstance builds the object once; the constructor resolves settings, monitor and
 * timer services and the optional battery service from the IoC container, and takes the
 * TelemetryDefaults and packet collection singletons. GetValue and GetValueByEnum look up the
 * attribute's metadata in TelemetryDefaults, fill in names, clear the error state and then pass
 * the same object by ref to GetTelemetryValueByEnum. The two battery helpers turn SmartBattery
 * readings into results, one battery at a time or two combined. GetMacrosList maps a sensor type
 * to the attributes it offers.
 */
using PritaRen.Core;
using PritaRen.Core.Models.Smart;
using PritaRen.Core.Services;
using PritaRen.Core.Telemetry;
using PritaRen.UI.Common;
using System;
using System.Collections.Generic;

namespace PritaRen.UI.AudioEvents
{
    public sealed partial class TelemetryAttributes
    {
        //--Properties------
        private PritaRen.Core.Telemetry.RawPackets.TelemetryPacketCollection _Instance_Packet_Collection;
        /// <summary>
        /// Metadata source for both lookup methods: it maps a macro name to a TeleAttributes value
        /// and a TeleAttributes value to its TelemAttributeInfo, which supplies DisplayName and
        /// MacroName.
        /// </summary>
        private TelemetryDefaults _teleDefaults;

        //--Available Units Options---
        public Core.Models.Units UnitsMode
        {
            get
            {
                return _settings.UnitsMode;
            }
        }
        /// <summary>
        /// Single shared instance, created lazily by GetInstance under syncLock with a second null
        /// check so two threads racing past the first check still build only one.
        /// </summary>
        private static TelemetryAttributes? _instance;
        /// <summary>
        /// Lock object used only by GetInstance to serialise the first construction.
        /// </summary>
        private static readonly object syncLock = new object();
        /// <summary>
        /// Static, yet assigned in the instance constructor; it stays unset until GetInstance has
        /// run once, so UnitsMode must not be read before that.
        /// </summary>
        private static PritaRen.Core.Models.SystemSettings _settings;
        /// <summary>
        /// Like _settings, these statics are assigned by the private constructor, which GetInstance
        /// runs at most once, so they are set a single time.
        /// </summary>
        private static PritaRen.Core.Models.MonitorStatus _monitor;
        private static Core.Services.TimerService _timerSvc;
        /// <summary>
        /// Stays null when BatteryService is not registered at construction; GetValue and
        /// GetValueByEnum retry the lookup on each call until it resolves.
        /// </summary>
        private static PritaRen.UI.Common.BatteryService _batterySvc;

        private const float _mphFactor = 0.000037282272F;
        private const float _kphFactor = 0.00006F;

        /// <summary>
        /// Private so callers go through GetInstance. Settings, monitor, timer service and the
        /// defaults and packet singletons must all be resolvable when the first caller asks for the
        /// instance.
        /// </summary>
        private TelemetryAttributes()
        {
            // The services are resolved before InitializeBatteryService and Reset run, so anything
            // those calls touch already has its dependencies in place.
            _settings = PritaRen.Core.Globals.IoC.Resolve<PritaRen.Core.Models.SystemSettings>();
            _monitor = PritaRen.Core.Globals.IoC.Resolve<PritaRen.Core.Models.MonitorStatus>();
            _timerSvc = PritaRen.Core.Globals.IoC.Resolve<PritaRen.Core.Services.TimerService>();
            _teleDefaults = TelemetryDefaults.GetInstance();
            _Instance_Packet_Collection = PritaRen.Core.Telemetry.RawPackets.TelemetryPacketCollection.GetInstance();
            InitializeBatteryService();
            Reset();
        }
        /// <summary>
        /// Optional dependency: checking IsRegistered first keeps a missing registration from
        /// failing construction.
        /// </summary>
        private void InitializeBatteryService()
        {
            if (PritaRen.Core.Globals.IoC.IsRegistered(typeof(PritaRen.UI.Common.BatteryService)))
            {
                _batterySvc = PritaRen.Core.Globals.IoC.Resolve<PritaRen.UI.Common.BatteryService>();
            }
        }
        public static TelemetryAttributes GetInstance()
        {
            // First check skips the lock once the instance exists; the inner check under the lock
            // prevents a second construction.
            if (_instance == null)
            {
                lock (syncLock)
                {
                    if (_instance == null)
                    {
                        _instance = new TelemetryAttributes();
                    }
                }
            }
            return _instance;
        }
        //--Methods-----------------------------
        public void Reset()
        {
        }

        //---------------------------
        private void GetIndividualBatteryValueByEnum(ref TelemetryAttributeKeyValue obj, SmartBattery battery, TeleAttributes oAttrib)
        {
            // Clears the error fields first so an object reused after an earlier failure does not
            // keep a stale flag. Each failure path below sets ErrFlag 1, a message and IsValid
            // false, then returns and leaves ValueUS, ValueMetric and Units unchanged.
            obj.ErrFlag = 0;
            obj.ErrMsg = string.Empty;

            // Unknown LatestType means no packet has arrived for this battery, so every reading
            // from it is rejected up front.
            if (battery.LatestType == SmartBatterySensorType.Unknown)
            {
                obj.ErrFlag = 1;
                obj.ErrMsg = "Never received telemetry";
                obj.IsValid = false;
                return;
            }

            // The Bat and Bat2 attributes share each case, so this method does not know which pack
            // it is reading; the caller chooses which battery to pass. An attribute with no case
            // here leaves obj with ErrFlag 0 and IsValid untouched.
            switch (oAttrib)
            {
                case TeleAttributes.BatCurrent:
                case TeleAttributes.Bat2Current:
                    if (!battery.DischargeCurrent.IsValid)
                    {
                        obj.ErrFlag = 1;
                        obj.ErrMsg = "Value not ready yet";
                        obj.IsValid = false;
                        return;
                    }

                    // Current has no separate US or metric form, so the same number goes into both
                    // fields.
                    obj.ValueUS = battery.DischargeCurrent.Value;
                    obj.ValueMetric = obj.ValueUS;
                    obj.Units = UnitType.Amps;
                    obj.IsValid = true;
                    break;
                // Imbalance has no validity check, unlike the other readings; rounded to 4
                // decimals, e.g. 0.012345 becomes 0.0123.
                case TeleAttributes.BatImbalance:
                case TeleAttributes.Bat2Imbalance:
                    var imbalanceVal = Math.Round(battery.Imbalance.Value,4);
                    obj.ValueUS = imbalanceVal;
                    obj.ValueMetric = obj.ValueUS;
                    obj.Units = UnitType.VoltageDifference;
                    obj.IsValid = true;
                    break;
                    //---
                case TeleAttributes.BatTemp:
                case TeleAttributes.Bat2Temp:
                    if (!battery.Temperature.IsValid)
                    {
                        obj.ErrFlag = 1;
                        obj.ErrMsg = "Value not ready yet";
                        obj.IsValid = false;
                        return;
                    }

                    // The battery reports in its own unit system; the other unit is derived so
                    // both ValueUS and ValueMetric are always filled.
                    if (battery.UnitSystem == Core.Models.Units.Metric)
                    {
                        obj.ValueMetric = battery.Temperature.Value;
                        obj.ValueUS = UnitConversion.CelsiusToFahrenheit(Convert.ToDouble(obj.ValueMetric));
                    }
                    else
                    {
                        obj.ValueUS = battery.Temperature.Value;
                        obj.ValueMetric = UnitConversion.FahrenheitToCelsius(Convert.ToDouble(obj.ValueUS));
                    }

                    obj.Units = UnitType.Temperature;
                    obj.IsValid = true;

                    break;
                //---
                case TeleAttributes.BatVoltage:
                case TeleAttributes.Bat2Voltage:
                    // A zero cell count is treated as not ready even for pack voltage, so pack and
                    // per-cell readings become available together.
                    if (!battery.Voltage.IsValid || battery.CellCount <= 0)
                    {
                        obj.ErrFlag = 1;
                        obj.ErrMsg = "Value not ready yet";
                        obj.IsValid = false;
                        return;
                    }

                    obj.ValueUS = battery.Voltage.Value;
                    obj.ValueMetric = obj.ValueUS;
                    obj.Units = UnitType.VoltageDifference;
                    obj.IsValid = true;

                    break;
                case TeleAttributes.BatCapacity:
                case TeleAttributes.Bat2Capacity:
                    // Capacity uses the same CellCount guard as the voltage readings, so it
                    // becomes available at the same moment.
                    if (!battery.CapacityLevel.IsValid || battery.CellCount <= 0)
                    {
                        obj.ErrFlag = 1;
                        obj.ErrMsg = "Value not ready yet";
                        obj.IsValid = false;
                        return;
                    }

                    // Capacity goes out in MilliAmpHours with no conversion; both unit fields hold
                    // the reported level.
                    obj.ValueUS = battery.CapacityLevel.Value;
                    obj.ValueMetric = obj.ValueUS;
                    obj.Units = UnitType.MilliAmpHours;
                    obj.IsValid = true;

                    break;
                //--
                case TeleAttributes.BatCellVoltage:
                case TeleAttributes.Bat2CellVoltage:
                    if (!battery.Voltage.IsValid || battery.CellCount <= 0)
                    {
                        obj.ErrFlag = 1;
                        obj.ErrMsg = "Value not ready yet";
                        obj.IsValid = false;
                        return;
                    }
                    // The guard above already rejects CellCount <= 0, so the fallback to 1 never
                    // applies here. Per-cell value is pack voltage divided by cells, rounded to 2
                    // places, e.g. 25.2 V over 6 cells gives 4.2.
                    var cells = battery.CellCount > 0? battery.CellCount : 1;
                    var _Value = Math.Round(battery.Voltage.Value / cells,2);
                    obj.ValueUS = _Value;
                    obj.ValueMetric = obj.ValueUS;
                    // Per-cell voltage is tagged VoltsDecimal, while pack voltage above uses
                    // VoltageDifference, so consumers can tell the two apart by unit.
                    obj.Units = UnitType.VoltsDecimal;
                    obj.IsValid = true;
                    break;
            }

        }

        /// <summary>
        /// Combines two batteries into one reading and fails only when neither has ever reported. A
        /// battery that has not reported is left out of the result.
        /// </summary>
        private void GetBatteryValueByEnum(ref TelemetryAttributeKeyValue obj, SmartBattery battery0, SmartBattery battery1, TeleAttributes oAttrib)
        {
            // Error state is cleared the same way as in the single-battery helper. Failure paths
            // here also set ErrFlag 1 and return without touching the value fields.
            obj.ErrFlag = 0;
            obj.ErrMsg = string.Empty;


            // These per-battery "has reported" flags drive both the early exit below and the
            // choice of which battery contributes to each combined value.
            bool itemsAreValid0 = battery0.LatestType == SmartBatterySensorType.Unknown ? false : true;
            bool itemsAreValid1 = battery1.LatestType == SmartBatterySensorType.Unknown ? false : true;

            if (!itemsAreValid0 && !itemsAreValid1)
            {
                obj.ErrFlag = 1;
                obj.ErrMsg = "Never received telemetry";
                obj.IsValid = false;
                return;
            }


            // Only the two combined attributes are handled. Any other value leaves obj with
            // ErrFlag 0 and IsValid unchanged.
            switch (oAttrib)
            {
                // Reports the worse of the two imbalances, not an average. A battery that has not
                // reported contributes 0, which Math.Max ignores as long as the other value is not
                // negative.
                case TeleAttributes.BatAverageImbalance: // Any
                    double val0 = 0;
                    double val1 = 0;
                    if (itemsAreValid0)
                    {
                        val0 = battery0.Imbalance.Value;
                    }
                    if (itemsAreValid1)
                    {
                        val1 = battery1.Imbalance.Value;
                    }
                    var imbalanceVal = Math.Max(val0, val1);

                    // Rounding happens after the maximum is chosen. Example: imbalances 0.01234
                    // and 0.03056 give Max 0.03056, which rounds to 0.0306.
                    imbalanceVal = Math.Round(imbalanceVal, 4);
                    obj.ValueUS = imbalanceVal;
                    obj.ValueMetric = obj.ValueUS;
                    obj.Units = UnitType.VoltageDifference;
                    obj.IsValid = true;

                    break;
                case TeleAttributes.BatAverageCellVoltage: // Lowest or Min for cell

                    // Passes when at least one pack voltage is valid and the summed cell count is
                    // positive; the per-battery checks below handle a single bad battery.
                    bool batteryVoltageIsInvalid = !battery0.Voltage.IsValid && !battery1.Voltage.IsValid;
                    // The cell counts are summed, so one battery with zero cells still passes this
                    // check when the other reports cells.
                    int totalCells = battery0.CellCount + battery1.CellCount;

                    if (batteryVoltageIsInvalid || totalCells <= 0)
                    {
                        obj.ErrFlag = 1;
                        obj.ErrMsg = "Value not ready yet";
                        obj.IsValid = false;
                        return;
                    }

                    // int.MaxValue marks a battery that gave no per-cell value, so Math.Min below
                    // picks the other one. Example: 3.9 and 3.7 give 3.7.
                    double xVal = int.MaxValue;
                    double yVal = int.MaxValue;

                    if (itemsAreValid0 && battery0.Voltage.IsValid)
                    {
                        // A battery that reports zero cells is divided by 1, so its candidate
                        // equals its whole pack voltage; e.g. 25.2 V with 0 cells gives 25.2.
                        int batteryCellCount0 = battery0.CellCount > 0 ? battery0.CellCount : 1;
                        xVal = Math.Round(battery0.Voltage.Value / batteryCellCount0,2);
                    }

                    if (itemsAreValid1 && battery1.Voltage.IsValid)
                    {
                        int batteryCellCount1 = battery1.CellCount > 0 ? battery1.CellCount : 1;
                        yVal = Math.Round(battery1.Voltage.Value / batteryCellCount1,2);
                    }
                    // Both sentinels still set means no battery was both reporting and valid, even
                    // though the checks above passed.
                    if (xVal == int.MaxValue && yVal == int.MaxValue)
                    {
                        obj.ErrFlag = 1;
                        obj.ErrMsg = "Value not ready yet";
                        obj.IsValid = false;
                        return;
                    }

                    // Example: battery0 at 25.2 V over 6 cells gives 4.2, and battery1 has not
                    // reported, so yVal stays int.MaxValue and the result is 4.2.
                    var _Value = Math.Min(xVal, yVal);
                    obj.ValueUS = _Value;
                    obj.ValueMetric = obj.ValueUS;
                    obj.Units = UnitType.VoltsDecimal;
                    obj.IsValid = true;

                    break;
            }

        }
        //--------------------------
        public TelemetryAttributeKeyValue GetValue(string mapStr)
        {
            // The battery service is looked up again here because the constructor may have run
            // before it was registered.
            if (_batterySvc == null)
            {
                InitializeBatteryService();
            }

            // MacroName is set before the lookups so error results still name what was asked for.
            TelemetryAttributeKeyValue _returnObj = new TelemetryAttributeKeyValue();
            _returnObj.MacroName = mapStr;

            // An unknown macro name returns at once with ErrFlag 99 and the name in the message.
            // TypeAttrib and DisplayName stay unset.
            if (!_teleDefaults.TryGetAttribute(mapStr, out TeleAttributes oTeleAttrib))
            {
                _returnObj.ErrFlag = 99;
                _returnObj.ErrMsg = mapStr + " not Defined!!";
                return _returnObj;
            }

            //We get this here.
            if (!_teleDefaults.TryGetValue(oTeleAttrib, out TelemAttributeInfo _localValue))
            {
                // Here the name maps to an attribute, but TelemetryDefaults has no info record for
                // it. That case is reported as 61, separate from an undefined name.
                _returnObj.ErrFlag = 61;
                _returnObj.ErrMsg = mapStr + " found, Error retrieving values";
                return _returnObj;
            }

            // The error fields are cleared only after both lookups succeed, so
            // GetTelemetryValueByEnum starts from a clean result.
            _returnObj.TypeAttrib = oTeleAttrib;
            _returnObj.DisplayName = _localValue.DisplayName;
            _returnObj.ErrFlag = 0;
            _returnObj.ErrMsg = string.Empty;


            // GetTelemetryValueByEnum works on the same object through ref, so whatever it writes
            // is what the caller gets back.
            GetTelemetryValueByEnum(oTeleAttrib, ref _returnObj);

            return _returnObj;
        }

        //--------------------------
        public TelemetryAttributeKeyValue GetValueByEnum(TeleAttributes oAttrib)
        {
            if (_batterySvc == null)
            {
                InitializeBatteryService();
            }
            // These "not defined" values are only placeholders. Every return path below overwrites
            // ErrFlag, but on the 53 and 54 paths MacroName stays "N.D." and Units stays NoUnits.
            TelemetryAttributeKeyValue obj = new TelemetryAttributeKeyValue();
            obj.MacroName = "N.D.";
            obj.ErrFlag = 99;
            obj.ErrMsg = "Not Defined!!";
            obj.TypeAttrib = oAttrib;
            obj.Units = UnitType.NoUnits;

            // Unlike GetValue, the metadata lookup is wrapped here, so an exception from
            // TelemetryDefaults becomes ErrFlag 54 with the exception message after an ":Err:"
            // prefix instead of propagating.
            try
            {
                if (!_teleDefaults.TryGetValue(oAttrib, out TelemAttributeInfo _attribInfo))
                {
                    // A missing info record is reported as 53 in this path, where GetValue reports
                    // 61 for the same condition.
                    obj.ErrFlag = 53;
                    obj.ErrMsg = $"{oAttrib} couldn't be retrieved";
                    return obj;
                }

                // MacroName comes from the stored metadata, while GetValue echoes the caller's
                // string instead.
                obj.MacroName = _attribInfo.MacroName;
                obj.DisplayName = _attribInfo.DisplayName;
            }
            catch (Exception ex)
            {
                obj.ErrFlag = 54;
                obj.ErrMsg = ":Err:" + ex.Message;
                return obj;
            }

            // Errors are cleared only once the metadata lookup has succeeded, as in GetValue,
            // before the value is computed.
            obj.ErrFlag = 0;
            obj.ErrMsg = string.Empty;

            GetTelemetryValueByEnum(oAttrib, ref obj);
            return obj;
        }
        //------------------
        public List<TeleAttributes> GetMacrosList(ETelemetryId oSensorType)
        {
            // A new list is built on each call, so callers may change it freely. A sensor type
            // with no case here gets an empty list, not null.
            List<TeleAttributes> lst = new List<TeleAttributes>();

            switch (oSensorType)
            {
                case ETelemetryId.GPS:
                    lst.Add(TeleAttributes.GLatitude);
                    lst.Add(TeleAttributes.GlatDir);
                    lst.Add(TeleAttributes.GLongitude);
                    lst.Add(TeleAttributes.GLongDir);
                    lst.Add(TeleAttributes.GSat);
                    lst.Add(TeleAttributes.GHDop);
                    lst.Add(TeleAttributes.GAltitude);
                    lst.Add(TeleAttributes.GCourse);
                    lst.Add(TeleAttributes.GDate);
                    lst.Add(TeleAttributes.GGroundSpeedMPH);
                    lst.Add(TeleAttributes.GGroundSpeedKPH);
                    lst.Add(TeleAttributes.GGroundSpeedKTS);
                    lst.Add(TeleAttributes.GTime);
                    lst.Add(TeleAttributes.GLean);
                    lst.Add(TeleAttributes.GLeanDir);
                    lst.Add(TeleAttributes.GLongDMSDir);
                    lst.Add(TeleAttributes.GLongDMS);
                    lst.Add(TeleAttributes.GLongDMM);
                    lst.Add(TeleAttributes.GLatDMSDir);
                    lst.Add(TeleAttributes.GLatDMM);
                    lst.Add(TeleAttributes.GLatDMS);
                    lst.Add(TeleAttributes.GLongDMMDir);
                    lst.Add(TeleAttributes.GLatDMMDir);
                    lst.Add(TeleAttributes.GPositionDMS);
                    break;

                // These three sensor types share the generic TSensor1 through TSensor10 slots.
                case ETelemetryId.vSpeed:
                case ETelemetryId.Alt:
                case ETelemetryId.UniSens:
                    lst.Add(TeleAttributes.TSensor1);
                    lst.Add(TeleAttributes.TSensor2);
                    lst.Add(TeleAttributes.TSensor3);
                    lst.Add(TeleAttributes.TSensor4);
                    lst.Add(TeleAttributes.TSensor5);
                    lst.Add(TeleAttributes.TSensor6);
                    lst.Add(TeleAttributes.TSensor7);
                    lst.Add(TeleAttributes.TSensor8);
                    lst.Add(TeleAttributes.TSensor9);
                    lst.Add(TeleAttributes.TSensor10);
                    break;

                // Union of the Rx_Sensor and Tx_Sensor lists below, in the same order.
                case ETelemetryId.TRx_Sensor:
                    lst.Add(TeleAttributes.VFas);
                    lst.Add(TeleAttributes.Rssi);
                    lst.Add(TeleAttributes.TxStrength);
                    lst.Add(TeleAttributes.TxBatt);
                    lst.Add(TeleAttributes.TxAntenna);
                    lst.Add(TeleAttributes.TxLinkQual);
                    lst.Add(TeleAttributes.Rx_Volt);
                    lst.Add(TeleAttributes.TxVoltage);
                    lst.Add(TeleAttributes.TxPowerMw);
                    lst.Add(TeleAttributes.TxMaxPowerMw);
                    break;

                case ETelemetryId.Rx_Sensor:
                    lst.Add(TeleAttributes.VFas);
                    lst.Add(TeleAttributes.Rssi);
                    lst.Add(TeleAttributes.TxStrength);
                    lst.Add(TeleAttributes.TxBatt);
                    lst.Add(TeleAttributes.TxAntenna);
                    lst.Add(TeleAttributes.TxLinkQual);
                    break;

                case ETelemetryId.Tx_Sensor:
                    lst.Add(TeleAttributes.Rx_Volt);
                    lst.Add(TeleAttributes.TxVoltage);
                    lst.Add(TeleAttributes.TxPowerMw);
                    lst.Add(TeleAttributes.TxMaxPowerMw);
                    break;

                // Same GPS fields as the GPS case except the DMS/DMM position formats, plus
                // distance, maxima and acceleration.
                case ETelemetryId.A1Sensor:
                    lst.Add(TeleAttributes.GLatitude);
                    lst.Add(TeleAttributes.GlatDir);
                    lst.Add(TeleAttributes.GLongitude);
                    lst.Add(TeleAttributes.GLongDir);
                    lst.Add(TeleAttributes.GSat);
                    lst.Add(TeleAttributes.GHDop);
                    lst.Add(TeleAttributes.GAltitude);
                    lst.Add(TeleAttributes.GCourse);
                    lst.Add(TeleAttributes.GDate);
                    lst.Add(TeleAttributes.GGroundSpeedMPH);
                    lst.Add(TeleAttributes.GGroundSpeedKPH);
                    lst.Add(TeleAttributes.GGroundSpeedKTS);
                    lst.Add(TeleAttributes.GTime);
                    lst.Add(TeleAttributes.GLean);
                    lst.Add(TeleAttributes.GLeanDir);
                    lst.Add(TeleAttributes.GDistance);
                    lst.Add(TeleAttributes.GMaxSpeedMPH);
                    lst.Add(TeleAttributes.GLeanMax);
                    lst.Add(TeleAttributes.GMaxSpeedKPH);
                    lst.Add(TeleAttributes.GMaxSpeedKTS);
                    lst.Add(TeleAttributes.GAccelLateral);
                    lst.Add(TeleAttributes.GAccelLongitudinal);
                    lst.Add(TeleAttributes.GLeanMaxLeft);
                    lst.Add(TeleAttributes.GLeanMaxRight);
                    break;

                // Lean reports only the time and the lean angle, direction and maxima from the GPS
                // set.
                case ETelemetryId.Lean:
                    lst.Add(TeleAttributes.GTime);
                    lst.Add(TeleAttributes.GLean);
                    lst.Add(TeleAttributes.GLeanDir);
                    lst.Add(TeleAttributes.GLeanMax);
                    lst.Add(TeleAttributes.GLeanMaxLeft);
                    lst.Add(TeleAttributes.GLeanMaxRight);
                    break;

                // Speed reports current and maximum ground speed, each in MPH, KPH and knots.
                case ETelemetryId.Speed:
                    lst.Add(TeleAttributes.GGroundSpeedMPH);
                    lst.Add(TeleAttributes.GGroundSpeedKPH);
                    lst.Add(TeleAttributes.GGroundSpeedKTS);
                    lst.Add(TeleAttributes.GMaxSpeedMPH);
                    lst.Add(TeleAttributes.GMaxSpeedKPH);
                    lst.Add(TeleAttributes.GMaxSpeedKTS);
                    break;

                // All four smart battery ids return the same list: the five readings for the first
                // pack, the same five for the second, the two per-cell voltages, and then the two
                // combined values.
                case ETelemetryId.Smart_Batteries:
                case ETelemetryId.Smart_Batteries2:
                case ETelemetryId.Smart_Batteries3:
                case ETelemetryId.Smart_Batteries4:
                    lst.Add(TeleAttributes.BatCurrent);
                    lst.Add(TeleAttributes.BatImbalance);
                    lst.Add(TeleAttributes.BatTemp);
                    lst.Add(TeleAttributes.BatVoltage);
                    lst.Add(TeleAttributes.BatCapacity);
                    //--
                    lst.Add(TeleAttributes.Bat2Current);
                    lst.Add(TeleAttributes.Bat2Imbalance);
                    lst.Add(TeleAttributes.Bat2Temp);
                    lst.Add(TeleAttributes.Bat2Voltage);
                    lst.Add(TeleAttributes.Bat2Capacity);
                    //--
                    lst.Add(TeleAttributes.BatCellVoltage);
                    lst.Add(TeleAttributes.Bat2CellVoltage);
                    //--
                    lst.Add(TeleAttributes.BatAverageImbalance);
                    lst.Add(TeleAttributes.BatAverageCellVoltage);
                    break;

            }

            return lst;
        }

    }
}
