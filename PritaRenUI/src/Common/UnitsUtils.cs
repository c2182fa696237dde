/*
 * Maps each UnitType to a unit label for US or metric display, in a long form read from the app's
 * string resources and a short literal form. BuildUnitLookups fills four static dictionaries.
 * GetLabel and GetLabelShort build them on first use, pick the US table for Units.US and the
 * metric table for any other value, and return an empty string for a unit with no entry. The
 * metric tables reuse the US keys, so UnitFeet, UnitFahrenheit and UnitMPH yield meter, Celsius
 * and kph labels; only the label changes, and no value is converted here.
 */
using System;
using Android.App;
using PritaRen.Core.Models;
using PritaRen.Core.Services;
using System.Collections.Generic;

using _Microsoft.Android.Resource.Designer;

namespace PritaRen.UI.Common
{
    /// <summary>
    /// Static-only helper; all callers share the tables, which stay empty until BuildUnitLookups
    /// runs, either directly or through a getter.
    /// </summary>
    public class UnitsUtils
    {
        /// <summary>
        /// Long labels per unit system, filled from Application.Context.Resources when
        /// BuildUnitLookups runs.
        /// </summary>
        private static Dictionary<UnitType, string> _unitsUSLookup;
        private static Dictionary<UnitType, string> _unitsMetricLookup;
        /// <summary>
        /// Short labels, hard-coded literals not taken from resources.
        /// </summary>
        private static Dictionary<UnitType, string> _unitsUSShortLookup;
        private static Dictionary<UnitType, string> _unitsMetricShortLookup;


        /// <summary>
        /// Rebuilds all four tables on each call, so the long labels are read again from the
        /// current resources; Application.Context must be available before the first call.
        /// </summary>
        public static void BuildUnitLookups()
        {
            // UnitRpm is a literal rather than a resource, and UnitFeetPerSec and UnitF map to
            // empty long labels.
            _unitsUSLookup = new Dictionary<UnitType, string>
            {
                {UnitType.UnitNone, string.Empty},
                {UnitType.UnitMah, Application.Context.Resources.GetString(Resource.String.UNITS_MAH)},
                {UnitType.UnitAmps, Application.Context.Resources.GetString(Resource.String.SensorLang_31262_89263)},
                {UnitType.UnitFeet, Application.Context.Resources.GetString(Resource.String.UNITS_FEET)},
                {UnitType.UnitFeetPerSec, String.Empty},
                {UnitType.UnitRpm, "rpm"},
                {UnitType.UnitFahrenheit, Application.Context.Resources.GetString(Resource.String.UNITS_FAHRENHEIT)},
                {UnitType.UnitMPH, Application.Context.Resources.GetString(Resource.String.UNITS_MPH)},
                {UnitType.UnitF, string.Empty},
                {UnitType.UnitVolts, Application.Context.Resources.GetString(Resource.String.SensorLang_13731_8766)},
                {UnitType.UnitMl, Application.Context.Resources.GetString(Resource.String.UNITS_MILLILITER)},
                {UnitType.UnitMlPerMin, Application.Context.Resources.GetString(Resource.String.UNITS_MILLILITER_PER_MIN)},
                {UnitType.UnitVPerCell, Application.Context.Resources.GetString(Resource.String.UNITS_VOLTSPERCELL)},
                {UnitType.UnitDBm, Application.Context.Resources.GetString(Resource.String.UNITS_DBM)},
                {UnitType.UnitPercent, Application.Context.Resources.GetString(Resource.String.UNITS_PERCENT)},
                {UnitType.UnitDegree, Application.Context.Resources.GetString(Resource.String.UNITS_DEGREES)},
                {UnitType.UnitDegreePerSec, Application.Context.Resources.GetString(Resource.String.UNITS_DEGREEPERSEC)}
            };

            // Same keys as the US table; the distance, temperature and speed entries switch to
            // metric resource strings, and the rest match the US table.
            _unitsMetricLookup = new Dictionary<UnitType, string>
            {
                {UnitType.UnitNone, string.Empty},
                {UnitType.UnitMah, Application.Context.Resources.GetString(Resource.String.UNITS_MAH)},
                {UnitType.UnitAmps, Application.Context.Resources.GetString(Resource.String.SensorLang_31262_89263)},
                {UnitType.UnitFeet, Application.Context.Resources.GetString(Resource.String.UNITS_METERS)},
                {UnitType.UnitFeetPerSec, String.Empty},
                {UnitType.UnitRpm, "rpm" },
                {UnitType.UnitFahrenheit, Application.Context.Resources.GetString(Resource.String.UNITS_CELSIUS)},
                {UnitType.UnitMPH, Application.Context.Resources.GetString(Resource.String.UNITS_KPH)},
                {UnitType.UnitF, string.Empty},
                {UnitType.UnitVolts, Application.Context.Resources.GetString(Resource.String.SensorLang_13731_8766)},
                {UnitType.UnitMl, Application.Context.Resources.GetString(Resource.String.UNITS_MILLILITER)},
                {UnitType.UnitMlPerMin, Application.Context.Resources.GetString(Resource.String.UNITS_MILLILITER_PER_MIN)},
                {UnitType.UnitVPerCell, Application.Context.Resources.GetString(Resource.String.UNITS_VOLTSPERCELL)},
                {UnitType.UnitDBm, Application.Context.Resources.GetString(Resource.String.UNITS_DBM)},
                {UnitType.UnitPercent, Application.Context.Resources.GetString(Resource.String.UNITS_PERCENT)},
                {UnitType.UnitDegree, Application.Context.Resources.GetString(Resource.String.UNITS_DEGREES)},
                {UnitType.UnitDegreePerSec, Application.Context.Resources.GetString(Resource.String.UNITS_DEGREEPERSEC)}
            };

            // Unlike the long tables, UnitF has a label here ("ft/s"), while UnitFeetPerSec stays
            // empty.
            _unitsUSShortLookup = new Dictionary<UnitType, string>
            {
                {UnitType.UnitNone, string.Empty},
                {UnitType.UnitMah, "mAh"},
                {UnitType.UnitAmps, "A"},
                {UnitType.UnitFeet, "ft"},
                {UnitType.UnitFeetPerSec, String.Empty},
                {UnitType.UnitRpm, "rpm" },
                {UnitType.UnitFahrenheit, "°F"},
                {UnitType.UnitMPH, "MPH"},
                {UnitType.UnitF, "ft/s"},
                {UnitType.UnitVolts, "V"},
                {UnitType.UnitMl, "mL"},
                {UnitType.UnitMlPerMin, "ml/M"},
                {UnitType.UnitVPerCell, "V/cell"},
                {UnitType.UnitDBm, "dBm"},
                {UnitType.UnitPercent, "%"},
                {UnitType.UnitDegree, "°"},
                {UnitType.UnitDegreePerSec, "°/s"}
            };
            // Mirrors the US short table, with metric symbols for distance, temperature, speed and
            // UnitF.
            _unitsMetricShortLookup = new Dictionary<UnitType, string>
            {
                {UnitType.UnitNone, string.Empty},
                {UnitType.UnitMah, "mAh"},
                {UnitType.UnitAmps, "A"},
                {UnitType.UnitFeet, "m"},
                {UnitType.UnitFeetPerSec, String.Empty},
                {UnitType.UnitRpm, "rpm" },
                {UnitType.UnitFahrenheit, "°C"},
                {UnitType.UnitMPH, "kph"},
                {UnitType.UnitF, "m/s"},
                {UnitType.UnitVolts, "V"},
                {UnitType.UnitMl, "mL"},
                {UnitType.UnitMlPerMin, "ml/M"},
                {UnitType.UnitVPerCell, "V/cell"},
                {UnitType.UnitDBm, "dBm"},
                {UnitType.UnitPercent, "%"},
                {UnitType.UnitDegree, "°"},
                {UnitType.UnitDegreePerSec, "°/s"}
            };
        }

        /// <summary>
        /// For conversions and scaling
        /// </summary>
        public static string GetLabel(UnitType unitType, Units unit_System)
        {
            // Only the two long tables are tested, which is enough because BuildUnitLookups sets
            // all four in one call.
            if (_unitsUSLookup == null || _unitsMetricLookup == null)
            {
                BuildUnitLookups();
            }

            if (unit_System == Units.US)
            {
                return _unitsUSLookup.ContainsKey(unitType) ? _unitsUSLookup[unitType] : string.Empty;
            }

            // Reached for every unit system other than Units.US; a UnitType missing from the table
            // gives an empty string rather than an exception.
            return _unitsMetricLookup.ContainsKey(unitType) ? _unitsMetricLookup[unitType] : string.Empty;
        }

        /// <summary>
        /// For display only
        /// </summary>
        public static string GetLabelShort(UnitType unitType, Units unit_System)
        {
            // Same lazy build as GetLabel, so calling either one first prepares both kinds of
            // label.
            if (_unitsUSLookup == null || _unitsMetricLookup == null)
            {
                BuildUnitLookups();
            }

            if (unit_System == Units.US)
            {
                return _unitsUSShortLookup.ContainsKey(unitType) ? _unitsUSShortLookup[unitType] : string.Empty;
            }
            // For example, UnitFahrenheit gives "°C" with a non-US system and "°F" with Units.US.
            return _unitsMetricShortLookup.ContainsKey(unitType) ? _unitsMetricShortLookup[unitType] : string.Empty;
        }
    }
}
