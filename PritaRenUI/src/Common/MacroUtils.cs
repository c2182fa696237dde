/*
 * Translates fixed English telemetry and sensor titles into the device's localized strings. It
 * then uses that table to load a nested string map from the bundled asset macrojson.json,
 * relabelling the keys at both levels. The static constructor fills the title table first and then
 * parses the asset, so both are ready as soon as any static member is touched. GetJsonData hands
 * back the parsed map, and GetSensorLangValue serves single lookups, passing through any title it
 * has no entry for. All state lives in static fields shared by every caller, and the title table
 * is built once per process, in whatever locale the Android resources resolve to at that moment.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Java.Util;
using Newtonsoft.Json;

namespace PritaRen.UI.Common
{
    /// <summary>
    /// Holds only static members and no instance state, so callers use it through the type name.
    /// </summary>
    public class MacroUtils
    {
        /// <summary>
        /// Maps an English title, as it appears in the asset's keys, to the localized text read
        /// from Android string resources. It stays null until FillSensorLangTitlesvalues runs, and
        /// both initializers test that null to decide whether to build.
        /// </summary>
        private static Dictionary<string, string> _sensorLangTitleList;
        /// <summary>
        /// Parsed asset: outer key (localized where a title matches) to an inner map of localized
        /// name to raw string value. It is created once in the static constructor and afterwards
        /// only cleared and refilled, so references returned by GetJsonData keep pointing at the
        /// same object.
        /// </summary>
        private static Dictionary<string, Dictionary<string, string>> _dictionary;
        /// <summary>
        /// Whole text of the most recent asset read, kept after parsing.
        /// </summary>
        private static string _response;
        /// <summary>
        /// Language code of the default Java locale, captured when the type initializes, for
        /// example "en".
        /// </summary>
        private static string CurrentLang;

        /// <summary>
        /// Runs once, before the first use of any static member, so Application.Context must
        /// already exist by then. _dictionary is created before InitJsonData runs because that
        /// method starts by clearing it.
        /// </summary>
        static MacroUtils()
        {
            CurrentLang = Locale.Default.Language;
            _dictionary = new Dictionary<string, Dictionary<string, string>>();
            // The title table is filled before the asset is parsed. InitJsonData calls
            // InitializeSensorDictionary, which then finds a non-null table and returns without
            // starting a second parse.
            if (_sensorLangTitleList == null)
            {
                FillSensorLangTitlesvalues();
                InitJsonData();
            }
        }
        /// <summary>
        /// Public entry that makes sure the title table and the parsed map exist. Once the static
        /// constructor has run, the table is never null, so later calls do nothing and do not pick
        /// up a changed device language.
        /// </summary>
        public static void InitializeSensorDictionary()
        {
            if (_sensorLangTitleList == null)
            {
                // Same order as in the static constructor, for the same reason: the table must
                // exist before InitJsonData looks titles up.
                FillSensorLangTitlesvalues();
                InitJsonData();
            }
        }

        /// <summary>
        /// Looks up a title by comparing lower-cased, trimmed keys in a linear scan of the table.
        /// For example, "  batt 1 temp " finds the "Batt 1 Temp" entry and yields its localized
        /// text.
        /// </summary>
        public static string GetSensorLangValue(string title)
        {
            try
            {
                // First throws when nothing matches, and ToLower throws when title is null; both
                // cases land in the catch below.
                var value = _sensorLangTitleList.Where(p => p.Key.ToLower().Trim() == title.ToLower().Trim()).First();

                // Localized text stored for the first matching key.
                return value.Value;
            }
            catch
            {
                // Any failure returns the input exactly as given. "Foo" comes back as "Foo",
                // untrimmed input with no match comes back with its spaces, and null comes back as
                // null.
                return title;
            }

        }

        /// <summary>
        /// Builds a fresh table from English titles to localized resource strings. The resource
        /// lookups resolve against the configuration current at this call, so the stored texts stay
        /// in that language. Keys must be distinct, because Add throws on a repeated key.
        /// </summary>
        private static void FillSensorLangTitlesvalues()
        {
            // Replaces any earlier table rather than adding to it.
            _sensorLangTitleList = new Dictionary<string, string>();
            // Each entry pairs the exact English title that GetSensorLangValue matches with its
            // resource text. Only the title side is used for matching, so changing it changes
            // which asset keys get translated.
            _sensorLangTitleList.Add("Smart Battery", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_SmartBattery));
            _sensorLangTitleList.Add("Batt 1 Current", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_Batt_1_Current));
            _sensorLangTitleList.Add("Batt 2 Current", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_Batt_2_Current));
            _sensorLangTitleList.Add("Batt 1 Imb", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_Batt_1_Imb));
            _sensorLangTitleList.Add("Batt 2 Imb", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_Batt_2_Imb));
            _sensorLangTitleList.Add("Batt 1 Temp", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_Batt_1_Temp));
            _sensorLangTitleList.Add("Batt 2 Temp", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_Batt_2_Temp));
            _sensorLangTitleList.Add("Batt 1 Voltage", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_Batt_1_Voltage));
            _sensorLangTitleList.Add("Batt 2 Voltage", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_Batt_2_Voltage));
            _sensorLangTitleList.Add("Batt 1 Percent", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_Batt_1_Percent));
            _sensorLangTitleList.Add("Batt 2 Percent", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_Batt_2_Percent));
            _sensorLangTitleList.Add("Transmitter", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_82797_103740));
            _sensorLangTitleList.Add("Tx Battery", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_82797_103741));
            _sensorLangTitleList.Add("Tx Battery%", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_82797_103742));
            _sensorLangTitleList.Add("Temperature", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_Temperature));
            _sensorLangTitleList.Add("Min Temperature", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_82797_103600));
            _sensorLangTitleList.Add("Max Temperature", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_82797_103601));
            _sensorLangTitleList.Add("RPM Speed", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_SpeedRPM));
            _sensorLangTitleList.Add("Min RPM Speed", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_82797_103624));
            _sensorLangTitleList.Add("Max RPM Speed", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_82797_103625));
            _sensorLangTitleList.Add("MPH Speed", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_SpeedMPH));
            _sensorLangTitleList.Add("Min MPH Speed", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_MinMPHSpeed));
            _sensorLangTitleList.Add("Max MPH Speed", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_MaxMPHSpeed));
            _sensorLangTitleList.Add("KPH Speed", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_SpeedKPH));
            _sensorLangTitleList.Add("Min KPH Speed", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_MinKPHSpeed));
            _sensorLangTitleList.Add("Max KPH Speed", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_MaxKPHSpeed));
            _sensorLangTitleList.Add("Pack Voltage", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_Pack_Voltage));
            _sensorLangTitleList.Add("Voltage", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_82797_103605));
            _sensorLangTitleList.Add("Min Voltage", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_82797_103606));
            _sensorLangTitleList.Add("Max Voltage", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_82797_103607));
            _sensorLangTitleList.Add("RX Voltage", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_30776_82335));
            _sensorLangTitleList.Add("Min Rx Voltage", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_82797_103736));
            _sensorLangTitleList.Add("Max Rx Voltage", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_82797_103737));
            _sensorLangTitleList.Add("Current", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_Current));
            _sensorLangTitleList.Add("Min Current", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_Min_Current));
            _sensorLangTitleList.Add("Max Current", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_Max_Current));
            _sensorLangTitleList.Add("ESC", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_ESC));
            _sensorLangTitleList.Add("Smart ESC", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_SmartESCTitle));
            _sensorLangTitleList.Add("ESC RPM", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_ESC_RPM));
            // The underscore titles are separate keys from the spaced forms such as "ESC Volts
            // Input" further down. Both spellings are matched, each against its own resource.
            _sensorLangTitleList.Add("ESC_voltsInput", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_82797_103670));
            _sensorLangTitleList.Add("ESC_tempFET", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_82797_103671));
            _sensorLangTitleList.Add("ESC_currentMotor", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_82797_103672));
            _sensorLangTitleList.Add("ESC_tempBEC", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_82797_103673));
            _sensorLangTitleList.Add("ESC_currentBEC", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_82797_103674));
            _sensorLangTitleList.Add("ESC_voltsBEC", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_82797_103675));
            _sensorLangTitleList.Add("ESC_throttle", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_82797_103676));
            _sensorLangTitleList.Add("ESC_powerOut", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_82797_103677));
            _sensorLangTitleList.Add("QOS", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_82797_103729));
            _sensorLangTitleList.Add("Remote Receiver A", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_82797_103730));
            _sensorLangTitleList.Add("Remote Receiver B", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_82797_103731));
            _sensorLangTitleList.Add("Remote Receiver L", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_82797_103732));
            _sensorLangTitleList.Add("Remote Receiver R", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_82797_103809));
            _sensorLangTitleList.Add("Frame Loss", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_30776_82336));
            _sensorLangTitleList.Add("Holds", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_30776_82337));
            // Some entries read resources without the SensorLang prefix; lookup treats them the
            // same as the others.
            _sensorLangTitleList.Add("Drive Mode", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.DriveMode));
            _sensorLangTitleList.Add("Trims", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_82797_103744));
            _sensorLangTitleList.Add("Throttle Trim Clicks", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_82797_103745));
            _sensorLangTitleList.Add("Steering Trim Clicks", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_82797_103746));
            _sensorLangTitleList.Add("UNITS", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_82797_103811));
            _sensorLangTitleList.Add("Length", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_82797_103812));
            _sensorLangTitleList.Add("Timer", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_82797_103791));
            _sensorLangTitleList.Add("Remaining Time 1", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_82797_103792));
            _sensorLangTitleList.Add("Remaining Time 2", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_82797_103793));
            _sensorLangTitleList.Add("Remaining Time 3", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_82797_103793A));
            _sensorLangTitleList.Add("Digital Switch Position", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_Digital_Switch_Position));
            _sensorLangTitleList.Add("Button E", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.ButtonE));
            _sensorLangTitleList.Add("Button H", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.ButtonH));
            _sensorLangTitleList.Add("Switch I", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SwitchI));
            _sensorLangTitleList.Add("Button L", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.ButtonL));
            _sensorLangTitleList.Add("Button R", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.ButtonR));
            _sensorLangTitleList.Add("Analog Switch Position", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_Analog_Sw_Pos));
            _sensorLangTitleList.Add("Throttle Stick", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_27446_61787));
            _sensorLangTitleList.Add("Steering Stick", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_27447_61802));
            // Status words such as "Not Bound", "No Data" and "Empty" share this table with sensor
            // titles, so any asset key with that text is translated too.
            _sensorLangTitleList.Add("Not Bound", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_30776_82331));
            _sensorLangTitleList.Add("No Data", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_30776_82332));
            _sensorLangTitleList.Add("Empty", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_13734_8772));
            _sensorLangTitleList.Add("General", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_General));
            _sensorLangTitleList.Add("TX", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_TX));
            _sensorLangTitleList.Add("Timer 1", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_Timer_1));
            _sensorLangTitleList.Add("Timer 2", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_Timer_2));
            _sensorLangTitleList.Add("Timer 3", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_Timer_3));
            _sensorLangTitleList.Add("RPM", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_RPM));
            _sensorLangTitleList.Add("GPS", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_GPS));
            _sensorLangTitleList.Add("Drive Log", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_14230_9337));
            _sensorLangTitleList.Add("Length Units", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_Length_Units));
            _sensorLangTitleList.Add("Temperature Units", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_Temperature_Units));
            _sensorLangTitleList.Add("Speed Units", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_Speed_Units));
            _sensorLangTitleList.Add("Min RPM", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_82797_103602));
            _sensorLangTitleList.Add("Max RPM", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_82797_103603));
            _sensorLangTitleList.Add("Min Pack Volts", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_Min_Pack_Volts));
            _sensorLangTitleList.Add("Max Pack Volts", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_Max_Pack_Volts));
            _sensorLangTitleList.Add("ESC Volts Input", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_ESC_Volts_Input));
            _sensorLangTitleList.Add("ESC FET Temp", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_ESC_Temp_FET));
            _sensorLangTitleList.Add("ESC Motor Current", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_ESC_Curr_Motor));
            _sensorLangTitleList.Add("ESC BEC Temp", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_ESC_Temp_BEC));
            _sensorLangTitleList.Add("ESC BEC Current", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_ESC_Current_BEC));
            _sensorLangTitleList.Add("ESC BEC Volts", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_ESC_Volts_BEC));
            _sensorLangTitleList.Add("ESC Throttle", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_ESC_Throttle));
            _sensorLangTitleList.Add("ESC Power Out", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_ESC_Power_Out));
            _sensorLangTitleList.Add("Altitude", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_82797_103720));
            _sensorLangTitleList.Add("GPS Latitude", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_82797_103721));
            _sensorLangTitleList.Add("GPS Longitude", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_82797_103722));
            _sensorLangTitleList.Add("GPS Course", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_82797_103723));
            _sensorLangTitleList.Add("GPS HDOP", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_82797_103724));
            _sensorLangTitleList.Add("GPS Speed", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_82797_103725));
            _sensorLangTitleList.Add("GPS UTC", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_82797_103726));
            _sensorLangTitleList.Add("GPS Num Satellites", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_82797_103727));
            _sensorLangTitleList.Add("GPS Distance", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_82797_103728));
            // Titles are matched as written apart from letter case and outer spaces, so "Batt 1
            // Startup Voltage" and "Battery 2 Startup Voltage" each match only their own spelling.
            _sensorLangTitleList.Add("Batt 1 Startup Voltage", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_Batt_1_Startup_Voltage));
            _sensorLangTitleList.Add("Battery 2 Startup Voltage", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_Battery_2_Startup_Voltage));
            _sensorLangTitleList.Add("Battery Imbalance", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_Battery_Imbalance));
            _sensorLangTitleList.Add("Battery Startup Voltage", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_Battery_Startup_Voltage));
            _sensorLangTitleList.Add("Volts", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_13731_8766));
            _sensorLangTitleList.Add("Amps", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_31262_89263));
            _sensorLangTitleList.Add("Receiver", Application.Context.Resources.GetString(_Microsoft.Android.Resource.Designer.Resource.String.SensorLang_14244_9357));
        }

        /// <summary>
        /// Reads the bundled asset, parses it, and rebuilds _dictionary in place, returning that
        /// same instance. It expects the JSON root to be an object whose values are each objects
        /// with string-convertible values.
        /// </summary>
        protected static Dictionary<string, Dictionary<string, string>> InitJsonData()
        {
            // Clearing instead of reallocating keeps references handed out by GetJsonData pointing
            // at the refreshed data.
            _dictionary.Clear();
            var language = Locale.Default.Language;
            // Assets.Open throws if the asset cannot be opened, and the exception is not caught
            // here. When this runs from the static constructor, the failure surfaces as a
            // TypeInitializationException on the first use of the class.
            _response = new StreamReader(Application.Context.Assets.Open("macrojson.json")).ReadToEnd();
            // With Newtonsoft, each nested object stays a JObject inside the object-typed values,
            // and the dynamic loop below walks those.
            var json = JsonConvert.DeserializeObject<Dictionary<string, object>>(_response);
            // Covers direct calls made before the title table exists. Coming from the static
            // constructor, the table is already filled and this returns at once.
            InitializeSensorDictionary();
            foreach (var item in json)
            {
                var objOutput = new Dictionary<string, string>();
                // Outer keys are translated as well. A key "Receiver" is stored under that entry's
                // localized text, while unknown keys stay as written.
                var key = GetSensorLangValue(item.Key);
                // Dynamic dispatch lets the loop enumerate the JObject's properties, each of which
                // exposes a Name and a Value.
                dynamic value = item.Value;
                foreach (var v in value)
                {
                    // Inner names go through the same lookup, so a property named "Voltage"
                    // becomes the localized Voltage text.
                    var innerKey = GetSensorLangValue(v.Name);
                    var innerValue = v.Value;
                    // The casts turn the translated name and the token into strings; a nested
                    // object or array as a value would make the conversion throw. Add throws if
                    // two inner names translate to the same text.
                    objOutput.Add((string)innerKey, (string)innerValue);
                }
                // Same rule for outer keys: two keys that translate to one text make Add throw,
                // leaving _dictionary only partly filled.
                _dictionary.Add(key, objOutput);
            }
            return _dictionary;
        }

        /// <summary>
        /// Returns the shared map itself rather than a copy. Changes made by one caller are seen by
        /// every other caller and are lost when InitJsonData clears the map.
        /// </summary>
        public static Dictionary<string, Dictionary<string, string>> GetJsonData()
        {
            return _dictionary;
        }
    }
}
