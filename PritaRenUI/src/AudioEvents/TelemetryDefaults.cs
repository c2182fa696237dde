/*
 * Holds a fixed table that maps each telemetry attribute to its default settings: macro token,
 * display name, unit, data type, default threshold, comparison trigger, spoken warning text and
 * value ranges. A single shared instance fills the whole table in its private constructor through
 * AddMapEntry, and after that the table is only read. Callers look up an attribute from a macro
 * token with TryGetAttribute, fetch its settings with TryGetValue, or get a label with
 * GetDisplayName, which falls back to the enum name. Range is the small min/max pair that each
 * table row carries for its input and expected ranges.
 */
using PritaRen.Core.Services;
using System;
using System.Collections.Generic;
using PritaRen.Core.Audio;
using PritaRen.Core.Telemetry;

namespace PritaRen.UI.AudioEvents
{

    /// <summary>
    /// Mutable pair of float bounds. Nothing here enforces Min &lt;= Max, so every row in the
    /// defaults table lists the lower bound first, for example (-40, 600) for temperatures.
    /// </summary>
    public class Range
    {
        public float Min { get; set; }
        public float Max { get; set; }

        /// <summary>
        /// Stores the bounds exactly as given, with no swapping or validation.
        /// </summary>
        public Range(float min, float max)
        {
            Min = min;
            Max = max;
        }

        /// <summary>
        /// Returns a separate Range with the same bounds, so editing the copy's Min or Max leaves
        /// the original untouched. AddMapEntry relies on this so that table rows do not share Range
        /// objects with whoever built them.
        /// </summary>
        public Range Copy()
        {
            return new Range(Min, Max);
        }
    }

    /// <summary>
    /// The constructor is private, so the only instance is the one held in _instance.
    /// </summary>
    public sealed class TelemetryDefaults
    {
        /// <summary>
        /// Keyed by attribute. It is written only by AddMapEntry during construction, and every
        /// public method only reads it afterwards.
        /// </summary>
        private Dictionary<TeleAttributes, TelemAttributeInfo> _defaultMap = new Dictionary<TeleAttributes, TelemAttributeInfo>();
        /// <summary>
        /// Lock object used only by GetInstance when it has to build the instance.
        /// </summary>
        private static object syncLock = new object();
        /// <summary>
        /// Created by the static field initializer when the type is first used, so the table is
        /// already filled before GetInstance first returns.
        /// </summary>
        private static TelemetryDefaults _instance = new TelemetryDefaults();

        /// <summary>
        /// Returns the shared instance. The checks below build one under syncLock only when
        /// _instance is null. They test again inside the lock so that two threads arriving together
        /// create at most one instance.
        /// </summary>
        public static TelemetryDefaults GetInstance()
        {
            if (_instance == null)
            {
                lock (syncLock)
                {
                    if (_instance == null)
                    {
                        _instance = new TelemetryDefaults();
                    }
                }
            }
            return _instance;
        }
        /// <summary>
        /// Reverse lookup from a macro token such as "$SpeedRPM" to its attribute. It walks every
        /// row and compares MacroName with ordinal, case-sensitive string equality, so "$speedrpm"
        /// finds nothing. Unlike the keyed lookups below, its cost grows with the size of the
        /// table. Each macro token passed in the constructor is distinct, so at most one row can
        /// match.
        /// </summary>
        public bool TryGetAttribute(string macroName, out TeleAttributes attr)
        {
            bool ret = false;
            // On a miss, attr is left as the enum value -1 and the method returns false, so
            // callers should check the return value rather than the out value.
            attr = (TeleAttributes)(-1);

            foreach (var val in _defaultMap)
            {
                if (val.Value.MacroName == macroName)
                {
                    attr = val.Key;
                    // Stops at the first matching row.
                    ret = true; break;
                }
            }
            return ret;
        }
        /// <summary>
        /// Keyed lookup of an attribute's default settings. On a hit, info is what Copy returns for
        /// the stored entry rather than the stored entry itself, and the result is true. On a miss,
        /// info is a freshly constructed TelemAttributeInfo and the result is false.
        /// </summary>
        public bool TryGetValue(TeleAttributes attr, out TelemAttributeInfo info)
        {
            bool ret = false;
            if (_defaultMap.ContainsKey(attr))
            {
                info = _defaultMap[attr].Copy(); ret = true;
            }
            else
            {
                // The miss path gives a default-constructed object instead of null, so a caller
                // that ignores the return value still has an object to read.
                info = new TelemAttributeInfo();
            }
            return ret;
        }

        /// <summary>
        /// Returns a label for an attribute, for example "RPM Speed" for SpeedRPM. Labels are not
        /// unique: "Pack Voltage" is used by both Pack_voltage and RPM_Volts, and "Temperature" by
        /// both Temp and RPM_Temperature. A label therefore cannot be turned back into an
        /// attribute; use the macro token with TryGetAttribute for that.
        /// </summary>
        public string GetDisplayName(TeleAttributes attr)
        {
            string ret = string.Empty;
            try
            {
                if (_defaultMap.ContainsKey(attr))
                {
                    ret = _defaultMap[attr].DisplayName;
                }
                else
                {
                    // For an unmapped attribute, interpolation gives the enum member's name, or
                    // its digits for a value with no named member.
                    ret = $"{attr}";
                }

            }
            catch (Exception ex)
            {
                // Any exception during the lookup gives the same enum-name fallback as a miss, so
                // the method always returns a string.
                ret = $"{attr}";
            }

            return ret;
        }


        /// <summary>
        /// Fills the table once, with one AddMapEntry call per row. The constructor runs from the
        /// static initializer, so a failing call here would surface when the type is first used.
        /// </summary>
        private TelemetryDefaults()
        {
            // Rows with Text, Time and LongDate data types, like these, take a default of 0, a
            // trigger of NONE, no spoken alert and null ranges. Consumers must therefore allow
            // null InputRange and ExpectedRage on such rows.
            AddMapEntry(TeleAttributes.LenUnits, "$UNITS_length", "Length Units", UnitType.NONE, TeleAttributesDataType.Text, 0, CompareableState.NONE, string.Empty, null, null);
            AddMapEntry(TeleAttributes.TempUnits, "$UNITS_temp", "Temperature Units", UnitType.NONE, TeleAttributesDataType.Text, 0, CompareableState.NONE, string.Empty, null, null);
            AddMapEntry(TeleAttributes.SpeedUnits, "$UNITS_speed", "Speed Units", UnitType.NONE, TeleAttributesDataType.Text, 0, CompareableState.NONE, string.Empty, null, null);
            AddMapEntry(TeleAttributes.Timer1, "$Timer1", "Remaining Time 1", UnitType.NONE, TeleAttributesDataType.Time, 0, CompareableState.NONE, string.Empty, null, null);
            AddMapEntry(TeleAttributes.Timer2, "$Timer2", "Remaining Time 2", UnitType.NONE, TeleAttributesDataType.Time, 0, CompareableState.NONE, string.Empty, null, null);
            AddMapEntry(TeleAttributes.Timer3, "$Timer3", "Remaining Time 3", UnitType.NONE, TeleAttributesDataType.Time, 0, CompareableState.NONE, string.Empty, null, null);

            // Numeric rows come in groups: a live value followed by its _min and _max variants.
            // The live and _max rows share a default threshold with GREATER_THAN, here 500 RPM
            // within 0 to 65000. In these first groups only the live row carries a spoken alert,
            // and its text includes the row's own macro token.
            AddMapEntry(TeleAttributes.SpeedRPM, "$SpeedRPM", "RPM Speed", UnitType.RPM, TeleAttributesDataType.Numeric, 500, CompareableState.GREATER_THAN, "RPM $SpeedRPM", new Range(0, 65000), new Range(0, 65000));
            // In the RPM, MPH, current and temperature groups, _min rows default to 0 with
            // LESS_THAN. The voltage groups below use 5 for _min and 8 for _max instead.
            AddMapEntry(TeleAttributes.MinSpeedRPM, "$SpeedRPM_min", "Min RPM Speed", UnitType.RPM, TeleAttributesDataType.Numeric, 0, CompareableState.LESS_THAN, string.Empty, new Range(0, 65000), new Range(0, 65000));
            AddMapEntry(TeleAttributes.MaxSpeedRPM, "$SpeedRPM_max", "Max RPM Speed", UnitType.RPM, TeleAttributesDataType.Numeric, 500, CompareableState.GREATER_THAN, string.Empty, new Range(0, 65000), new Range(0, 65000));

            AddMapEntry(TeleAttributes.Speed, "$SpeedMPH", "MPH Speed", UnitType.MPH, TeleAttributesDataType.Numeric, 50, CompareableState.GREATER_THAN, "Speed $SpeedMPH", new Range(0, 650), new Range(0, 650));
            AddMapEntry(TeleAttributes.MinSpeed, "$SpeedMPH_min", "Min MPH Speed", UnitType.MPH, TeleAttributesDataType.Numeric, 0, CompareableState.LESS_THAN, string.Empty, new Range(0, 650), new Range(0, 650));
            AddMapEntry(TeleAttributes.MaxSpeed, "$SpeedMPH_max", "Max MPH Speed", UnitType.MPH, TeleAttributesDataType.Numeric, 50, CompareableState.GREATER_THAN, string.Empty, new Range(0, 650), new Range(0, 650));

            AddMapEntry(TeleAttributes.Amps, "$Current", "Current", UnitType.AMP, TeleAttributesDataType.Numeric, 4, CompareableState.GREATER_THAN, "Current $Current", new Range(0, 300), new Range(0, 300));
            AddMapEntry(TeleAttributes.MinAmps, "$Current_min", "Min Current", UnitType.AMP, TeleAttributesDataType.Numeric, 0, CompareableState.LESS_THAN, string.Empty, new Range(0, 300), new Range(0, 300));
            AddMapEntry(TeleAttributes.MaxAmps, "$Current_max", "Max Current", UnitType.AMP, TeleAttributesDataType.Numeric, 4, CompareableState.GREATER_THAN, string.Empty, new Range(0, 300), new Range(0, 300));

            AddMapEntry(TeleAttributes.Temp, "$Temperature", "Temperature", UnitType.TEMPERATURE, TeleAttributesDataType.Numeric, 100, CompareableState.GREATER_THAN, "Temperature $Temperature", new Range(-40, 600), new Range(-40, 600));
            AddMapEntry(TeleAttributes.MinTemp, "$Temperature_min", "Min Temperature", UnitType.TEMPERATURE, TeleAttributesDataType.Numeric, 0, CompareableState.LESS_THAN, string.Empty, new Range(-40, 600), new Range(-40, 600));
            AddMapEntry(TeleAttributes.MaxTemp, "$Temperature_max", "Max Temperature", UnitType.TEMPERATURE, TeleAttributesDataType.Numeric, 100, CompareableState.GREATER_THAN, string.Empty, new Range(-40, 600), new Range(-40, 600));

            // Voltage rows pair their default with LESS_THAN, the reverse of the speed, current
            // and temperature rows, here 5 within 0.2 to 60.
            AddMapEntry(TeleAttributes.Voltage, "$RxVoltage", "RX Voltage", UnitType.VOLTAGE, TeleAttributesDataType.Numeric, 5, CompareableState.LESS_THAN, "Receiver Voltage $RxVoltage", new Range(.2f, 60), new Range(.2f, 60));
            AddMapEntry(TeleAttributes.MinVoltage, "$RxVoltage_min", "Min RX Voltage", UnitType.VOLTAGE, TeleAttributesDataType.Numeric, 5, CompareableState.LESS_THAN, string.Empty, new Range(.2f, 60), new Range(.2f, 60));
            AddMapEntry(TeleAttributes.MaxVoltage, "$RxVoltage_max", "Max RX Voltage", UnitType.VOLTAGE, TeleAttributesDataType.Numeric, 8, CompareableState.GREATER_THAN, string.Empty, new Range(.2f, 60), new Range(.2f, 60));

            AddMapEntry(TeleAttributes.Pack_voltage, "$PackVoltage", "Pack Voltage", UnitType.VOLTAGE, TeleAttributesDataType.Numeric, 5, CompareableState.LESS_THAN, "Main Bettery Voltage $PackVoltage", new Range(.2f, 60), new Range(.2f, 60));
            AddMapEntry(TeleAttributes.MinPack_voltage, "$PackVoltage_min", "Min Pack Volts", UnitType.VOLTAGE, TeleAttributesDataType.Numeric, 5, CompareableState.LESS_THAN, string.Empty, new Range(.2f, 60), new Range(.2f, 60));
            AddMapEntry(TeleAttributes.MaxPack_voltage, "$PackVoltage_max", "Max Pack Volts", UnitType.VOLTAGE, TeleAttributesDataType.Numeric, 8, CompareableState.GREATER_THAN, string.Empty, new Range(.2f, 60), new Range(.2f, 60));

            // The TX battery row uses a narrow 3.0 to 3.6 range around its 3.3 default. The
            // percent row below uses a 0 to 100 range around its trigger of 15.
            AddMapEntry(TeleAttributes.Tx_voltage, "$TxVoltage", "TX Battery", UnitType.VOLTAGE, TeleAttributesDataType.Numeric, 3.3f, CompareableState.LESS_THAN, "Transmitter Battery $TxVoltage", new Range(3.0f, 3.6f), new Range(3.0f, 3.6f));
            AddMapEntry(TeleAttributes.Tx_voltage_percent, "$TxVoltagePercent", "TX Battery%", UnitType.PERCENT, TeleAttributesDataType.Numeric, 15, CompareableState.LESS_THAN, "Transmitter Battery $TxVoltagePercent", new Range(0, 100), new Range(0, 100));

            // The RPM_ rows reuse the defaults, units and ranges of the matching rows above but
            // carry their own macro tokens. Their display names repeat earlier ones, such as "Pack
            // Voltage" here.
            AddMapEntry(TeleAttributes.RPM_Volts, "$RPM_volts", "Pack Voltage", UnitType.VOLTAGE, TeleAttributesDataType.Numeric, 5, CompareableState.LESS_THAN, "Receiver Voltage $RPM_volts", new Range(.2f, 60), new Range(.2f, 60));
            AddMapEntry(TeleAttributes.RPM_Temperature, "$RPM_temperature", "Temperature", UnitType.TEMPERATURE, TeleAttributesDataType.Numeric, 100, CompareableState.GREATER_THAN, "Temperature $RPM_temperature", new Range(-40, 600), new Range(-40, 600));
            AddMapEntry(TeleAttributes.RPM_RPM, "$RPM_RPM", "RPM", UnitType.RPM, TeleAttributesDataType.Numeric, 500, CompareableState.GREATER_THAN, string.Empty, new Range(0, 65000), new Range(0, 65000));
            AddMapEntry(TeleAttributes.RPM_Speed, "$RPM_Speed", "Speed", UnitType.MPH, TeleAttributesDataType.Numeric, 50, CompareableState.GREATER_THAN, string.Empty, new Range(0, 650), new Range(0, 650));
            AddMapEntry(TeleAttributes.RPM_MinTemperature, "$RPM_temperature_min", "Min Temperature", UnitType.TEMPERATURE, TeleAttributesDataType.Numeric, 0, CompareableState.LESS_THAN, string.Empty, new Range(-40, 600), new Range(-40, 600));
            AddMapEntry(TeleAttributes.RPM_MaxTemperature, "$RPM_temperature_max", "Max Temperature", UnitType.TEMPERATURE, TeleAttributesDataType.Numeric, 100, CompareableState.GREATER_THAN, string.Empty, new Range(-40, 600), new Range(-40, 600));
            AddMapEntry(TeleAttributes.RPM_MinRPM, "$RPM_RPM_min", "Min RPM", UnitType.RPM, TeleAttributesDataType.Numeric, 0, CompareableState.LESS_THAN, string.Empty, new Range(0, 65000), new Range(0, 65000));
            AddMapEntry(TeleAttributes.RPM_MaxRPM, "$RPM_RPM_max", "Max RPM", UnitType.RPM, TeleAttributesDataType.Numeric, 500, CompareableState.GREATER_THAN, string.Empty, new Range(0, 65000), new Range(0, 65000));
            AddMapEntry(TeleAttributes.RPM_MinVolts, "$RPM_volts_min", "Min Pack Volts", UnitType.VOLTAGE, TeleAttributesDataType.Numeric, 5, CompareableState.LESS_THAN, string.Empty, new Range(.2f, 60), new Range(.2f, 60));
            AddMapEntry(TeleAttributes.RPM_MaxVolts, "$RPM_volts_max", "Max Pack Volts", UnitType.VOLTAGE, TeleAttributesDataType.Numeric, 8, CompareableState.GREATER_THAN, string.Empty, new Range(.2f, 60), new Range(.2f, 60));

            AddMapEntry(TeleAttributes.ESC_RPM, "$ESC_RPM", "ESC RPM", UnitType.RPM, TeleAttributesDataType.Numeric, 500, CompareableState.GREATER_THAN, string.Empty, new Range(0, 65000), new Range(0, 65000));
            // Per-cell input voltage uses a narrower 0.2 to 4.2 range with a 3.4 LESS_THAN
            // default, unlike the 0.2 to 60 range of the pack-level voltage rows.
            AddMapEntry(TeleAttributes.ESC_VoltsInput, "$ESC_voltsInput", "ESC Volts/Cell Input", UnitType.VOLTAGE, TeleAttributesDataType.Numeric, 3.4f, CompareableState.LESS_THAN, "ESC $ESC_voltsInput", new Range(.2f, 4.2f), new Range(.2f, 4.2f));
            AddMapEntry(TeleAttributes.ESC_TempFET, "$ESC_tempFET", "ESC FET Temp", UnitType.TEMPERATURE, TeleAttributesDataType.Numeric, 100, CompareableState.GREATER_THAN, "ESC $ESC_tempFET", new Range(-40, 600), new Range(-40, 600));
            AddMapEntry(TeleAttributes.ESC_MotorCurrent, "$ESC_currentMotor", "ESC Motor Current", UnitType.AMP, TeleAttributesDataType.Numeric, 4, CompareableState.GREATER_THAN, "ESC $ESC_currentMotor", new Range(0, 300), new Range(0, 300));
            AddMapEntry(TeleAttributes.ESC_TempBEC, "$ESC_tempBEC", "ESC BEC Temp", UnitType.TEMPERATURE, TeleAttributesDataType.Numeric, 100, CompareableState.GREATER_THAN, string.Empty, new Range(-40, 600), new Range(-40, 600));
            AddMapEntry(TeleAttributes.ESC_CurrentBEC, "$ESC_currentBEC", "ESC BEC Current", UnitType.AMP, TeleAttributesDataType.Numeric, 4, CompareableState.GREATER_THAN, string.Empty, new Range(0, 300), new Range(0, 300));
            AddMapEntry(TeleAttributes.ESC_VoltsBEC, "$ESC_voltsBEC", "ESC BEC Volts", UnitType.VOLTAGE, TeleAttributesDataType.Numeric, 8, CompareableState.GREATER_THAN, string.Empty, new Range(.2f, 60), new Range(.2f, 60));
            // Throttle and power out are percentages on 0 to 100. Unlike the TX battery percent
            // row, they use GREATER_THAN.
            AddMapEntry(TeleAttributes.ESC_Throttle, "$ESC_throttle", "ESC Throttle", UnitType.PERCENT, TeleAttributesDataType.Numeric, 15, CompareableState.GREATER_THAN, string.Empty, new Range(0, 100), new Range(0, 100));
            AddMapEntry(TeleAttributes.ESC_PowerOut, "$ESC_powerOut", "ESC Power Out", UnitType.PERCENT, TeleAttributesDataType.Numeric, 75, CompareableState.GREATER_THAN, string.Empty, new Range(0, 100), new Range(0, 100));

            // GPS location rows default to 0 with GREATER_THAN and carry no spoken alert. Course
            // and HDOP have no unit and a wide -10000 to 10000 range.
            AddMapEntry(TeleAttributes.GpsAlt, "$GPSLOC_altitude", "GPS Altitude", UnitType.DISTANCE, TeleAttributesDataType.Numeric, 0, CompareableState.GREATER_THAN, string.Empty, new Range(-100, 10000), new Range(-100, 10000));
            AddMapEntry(TeleAttributes.GpsLatitude, "$GPSLOC_latitude", "GPS Latitude", UnitType.GPS, TeleAttributesDataType.Numeric, 0, CompareableState.GREATER_THAN, string.Empty, new Range(-360, 360), new Range(-360, 360));
            AddMapEntry(TeleAttributes.GpsLongitude, "$GPSLOC_longitude", "GPS Longitude", UnitType.GPS, TeleAttributesDataType.Numeric, 0, CompareableState.GREATER_THAN, string.Empty, new Range(-360, 360), new Range(-360, 360));
            AddMapEntry(TeleAttributes.GpsCourse, "$GPSLOC_course", "GPS Course", UnitType.NONE, TeleAttributesDataType.Numeric, 0, CompareableState.GREATER_THAN, string.Empty, new Range(-10000, 10000), new Range(-10000, 10000));
            AddMapEntry(TeleAttributes.GpsHdop, "$GPSLOC_HDOP", "GPS HDOP", UnitType.NONE, TeleAttributesDataType.Numeric, 0, CompareableState.GREATER_THAN, string.Empty, new Range(-10000, 10000), new Range(-10000, 10000));

            // GPS speed reuses the MPH settings of the Speed row, a default of 50 within 0 to 650,
            // with its own alert text.
            AddMapEntry(TeleAttributes.GpsSpeed, "$GPSSTAT_speed", "GPS Speed", UnitType.MPH, TeleAttributesDataType.Numeric, 50, CompareableState.GREATER_THAN, "G P S Speed $GPSSTAT_speed", new Range(0, 650), new Range(0, 650));
            // UTC is a LongDate row, so like the text rows it has no default threshold, trigger or
            // ranges.
            AddMapEntry(TeleAttributes.GpsUtc, "$GPSSTAT_UTC", "GPS UTC", UnitType.NONE, TeleAttributesDataType.LongDate, 0, CompareableState.NONE, string.Empty, null, null);
            AddMapEntry(TeleAttributes.Num_satellites, "$GPSSTAT_numSats", "GPS Num Satellites", UnitType.MPH, TeleAttributesDataType.Numeric, 8, CompareableState.LESS_THAN, string.Empty, new Range(0, 500), new Range(0, 500));
            AddMapEntry(TeleAttributes.Distance, "$GPS_distance", "GPS Distance", UnitType.DISTANCE, TeleAttributesDataType.Numeric, 0, CompareableState.GREATER_THAN, "Distance $GPS_distance", new Range(0, 10000), new Range(0, 10000));

            // The quality-of-service counters for receivers A, B, L and R, for frames and for
            // holds all default to 1 with GREATER_THAN over 0 to 10000, each with its own spoken
            // alert.
            AddMapEntry(TeleAttributes.QOS_A, "$QOS_A", "Remote Receiver A", UnitType.NONE, TeleAttributesDataType.Numeric, 1, CompareableState.GREATER_THAN, "A Fades $QOS_A", new Range(0, 10000), new Range(0, 10000));
            AddMapEntry(TeleAttributes.QOS_B, "$QOS_B", "Remote Receiver B", UnitType.NONE, TeleAttributesDataType.Numeric, 1, CompareableState.GREATER_THAN, "B Fades $QOS_B", new Range(0, 10000), new Range(0, 10000));
            AddMapEntry(TeleAttributes.QOS_L, "$QOS_L", "Remote Receiver L", UnitType.NONE, TeleAttributesDataType.Numeric, 1, CompareableState.GREATER_THAN, "L Fades $QOS_L", new Range(0, 10000), new Range(0, 10000));
            AddMapEntry(TeleAttributes.QOS_R, "$QOS_R", "Remote Receiver R", UnitType.NONE, TeleAttributesDataType.Numeric, 1, CompareableState.GREATER_THAN, "R Fades $QOS_R", new Range(0, 10000), new Range(0, 10000));
            AddMapEntry(TeleAttributes.QOS_Frames, "$QOS_F", "Frame Loss", UnitType.NONE, TeleAttributesDataType.Numeric, 1, CompareableState.GREATER_THAN, "Frames $QOS_F", new Range(0, 10000), new Range(0, 10000));
            AddMapEntry(TeleAttributes.QOS_Holds, "$QOS_H", "Holds", UnitType.NONE, TeleAttributesDataType.Numeric, 1, CompareableState.GREATER_THAN, "Holds $QOS_H", new Range(0, 10000), new Range(0, 10000));
            AddMapEntry(TeleAttributes.QOS_RxVoltage, "$QOS_RxVoltage", "RX Voltage", UnitType.VOLTAGE, TeleAttributesDataType.Numeric, 5, CompareableState.LESS_THAN, "Receiver Voltage $QOS_RxVoltage", new Range(.2f, 60), new Range(.2f, 60));
            AddMapEntry(TeleAttributes.QOS_MinRxVoltage, "$QOS_RxVoltage_min", "Min RX Voltage", UnitType.VOLTAGE, TeleAttributesDataType.Numeric, 5, CompareableState.LESS_THAN, string.Empty, new Range(.2f, 60), new Range(.2f, 60));
            AddMapEntry(TeleAttributes.QOS_MaxRxVoltage, "$QOS_RxVoltage_max", "Max RX Voltage", UnitType.VOLTAGE, TeleAttributesDataType.Numeric, 8, CompareableState.GREATER_THAN, string.Empty, new Range(.2f, 60), new Range(.2f, 60));

            // Shared default for the battery volts and startup-voltage rows below, so both
            // batteries and the combined row start from the same value of 4.
            var defaultVoltsPerCell = 4f;

            // The battery 1 and battery 2 groups use the same settings apart from their macro
            // tokens, names and alert text. Imbalance uses 0.3 with GREATER_THAN within 0 to 0.5.
            // Percent uses 25 with LESS_THAN within 0 to 100.
            AddMapEntry(TeleAttributes.BATTERY_1_current, "$BATTERY_1_current", "Batt 1 Current", UnitType.AMP, TeleAttributesDataType.Numeric, 4, CompareableState.GREATER_THAN, "Battery 1 Current $BATTERY_1_current", new Range(0, 300), new Range(0, 300));
            AddMapEntry(TeleAttributes.BATTERY_1_imbalance, "$BATTERY_1_imbalance", "Batt 1 Imb", UnitType.NONE, TeleAttributesDataType.Numeric, 0.3f, CompareableState.GREATER_THAN, "Battery 1 imbalance $BATTERY_1_imbalance", new Range(0, 0.5f), new Range(0, 0.5f));
            AddMapEntry(TeleAttributes.BATTERY_1_temp, "$BATTERY_1_temp", "Batt 1 Temp", UnitType.TEMPERATURE, TeleAttributesDataType.Numeric, 100, CompareableState.GREATER_THAN, "Battery 1 temperature $BATTERY_1_temp", new Range(-40, 600), new Range(-40, 600));
            AddMapEntry(TeleAttributes.BATTERY_1_volts, "$BATTERY_1_volts", "Batt 1 Voltage", UnitType.VOLTAGE, TeleAttributesDataType.Numeric, defaultVoltsPerCell, CompareableState.LESS_THAN, "Battery 1 Voltage $BATTERY_1_volts", new Range(.2f, 60), new Range(.2f, 60));
            // Startup-voltage rows use UnitType.STARTUP_VOLTAGE instead of VOLTAGE while keeping
            // the 0.2 to 60 range.
            AddMapEntry(TeleAttributes.BATTERY_1_voltsPerCell, "$BATTERY_1_voltsPerCell", "Batt 1 Startup Voltage", UnitType.STARTUP_VOLTAGE, TeleAttributesDataType.Numeric, defaultVoltsPerCell, CompareableState.LESS_THAN, "Battery 1 Volts Per Cell $BATTERY_1_voltsPerCell", new Range(.2f, 60), new Range(.2f, 60));
            AddMapEntry(TeleAttributes.BATTERY_1_percent, "$BATTERY_1_percent", "Batt 1 Percent", UnitType.PERCENT, TeleAttributesDataType.Numeric, 25, CompareableState.LESS_THAN, "Battery 1 Voltage $BATTERY_1_percent", new Range(0, 100), new Range(0, 100));

            AddMapEntry(TeleAttributes.BATTERY_2_current, "$BATTERY_2_current", "Batt 2 Current", UnitType.AMP, TeleAttributesDataType.Numeric, 4, CompareableState.GREATER_THAN, "Battery 2 Current $BATTERY_2_current", new Range(0, 300), new Range(0, 300));
            AddMapEntry(TeleAttributes.BATTERY_2_imbalance, "$BATTERY_2_imbalance", "Batt 2 Imb", UnitType.NONE, TeleAttributesDataType.Numeric, 0.3f, CompareableState.GREATER_THAN, "Battery 2 imbalance $BATTERY_2_imbalance", new Range(0, 0.5f), new Range(0, 0.5f));
            AddMapEntry(TeleAttributes.BATTERY_2_temp, "$BATTERY_2_temp", "Batt 2 Temp", UnitType.TEMPERATURE, TeleAttributesDataType.Numeric, 100, CompareableState.GREATER_THAN, "Battery 2 temperature $BATTERY_2_temp", new Range(-40, 600), new Range(-40, 600));
            AddMapEntry(TeleAttributes.BATTERY_2_voltsPerCell, "$BATTERY_2_voltsPerCell", "Batt 2 Startup Voltage", UnitType.STARTUP_VOLTAGE, TeleAttributesDataType.Numeric, defaultVoltsPerCell, CompareableState.LESS_THAN, "Battery 2 Volts Per Cell $BATTERY_2_voltsPerCell", new Range(.2f, 60), new Range(.2f, 60));
            AddMapEntry(TeleAttributes.BATTERY_2_volts, "$BATTERY_2_volts", "Batt 2 Voltage", UnitType.VOLTAGE, TeleAttributesDataType.Numeric, defaultVoltsPerCell, CompareableState.LESS_THAN, "Battery 2 Voltage $BATTERY_2_volts", new Range(.2f, 60), new Range(.2f, 60));
            AddMapEntry(TeleAttributes.BATTERY_2_percent, "$BATTERY_2_percent", "Batt 2 Percent", UnitType.PERCENT, TeleAttributesDataType.Numeric, 25, CompareableState.LESS_THAN, "Battery 2 Voltage $BATTERY_2_percent", new Range(0, 100), new Range(0, 100));

            AddMapEntry(TeleAttributes.BATTERY_imbalance, "$BATTERY_imbalance", "Battery Imbalance", UnitType.NONE, TeleAttributesDataType.Numeric, 0.3f, CompareableState.GREATER_THAN, "Battery Imbalance $BATTERY_imbalance", new Range(0, 0.5f), new Range(0, 0.5f));
            // Of the rows that have a spoken alert, this is the only one whose text is fixed and
            // contains no macro token.
            AddMapEntry(TeleAttributes.BATTERY_voltsPerCell, "$BATTERY_voltsPerCell", "Battery Startup Voltage", UnitType.STARTUP_VOLTAGE, TeleAttributesDataType.Numeric, defaultVoltsPerCell, CompareableState.LESS_THAN, "Battery NOT charged for driving", new Range(.2f, 60), new Range(.2f, 60));
        
        }

        /// <summary>
        /// Builds one TelemAttributeInfo from the arguments and adds it under attr. The ranges are
        /// copied rather than stored, so the row owns its Range objects and later edits to the
        /// passed ranges do not reach the table; a null range stays null. The last parameter fills
        /// ExpectedRage.
        /// </summary>
        private void AddMapEntry(TeleAttributes attr, string macroStr, string dispName, UnitType units, TeleAttributesDataType dataType,
            float defaultValue, CompareableState defaultTrigger, string warningVoiceAlert, Range inputRange, Range expectedRage)
        {
            // Dictionary.Add throws ArgumentException if attr is already present, so each
            // attribute may appear only once in the constructor. A repeat there would stop the
            // type from initializing.
            _defaultMap.Add(attr, new TelemAttributeInfo()
            {
                MacroName = macroStr,
                DisplayName = dispName,
                Units = units,
                DataType = dataType,
                DefaultValue = defaultValue,
                DefaultTrigger = defaultTrigger,
                WarningVoiceAlert = warningVoiceAlert,
                InputRange = inputRange == null ? null : inputRange.Copy(),
                ExpectedRage = expectedRage == null ? null : expectedRage.Copy()


            });
        }

    }

}
