/*
 * Picks the Android string resource id for speed units. It returns the RPM resources when the
 * current model does not show RPM as speed, MPH resources under Imperial units, and KPH resources
 * otherwise.
 */
using static PritaRen.Core.Globals;
using PritaRen.Core.Models;

namespace PritaRen.UI.Common
{
    internal static class UnitsStringService
    {
        private static SystemSettings _settings;

        /// <summary>
        /// The settings object is resolved once on first use. CurrentModel and UnitsMode are then
        /// read afresh on every call.
        /// </summary>
        static UnitsStringService()
        {
            _settings = IoC.Resolve<SystemSettings>();
        }

        /// <summary>
        /// Gets MPH or KPH (international code)
        /// </summary>
        public static int GetSpeedAbbreviation()
        {
            if (!_settings.CurrentModel.ShowRpmAsSpeed)
            {
                return Resource.String.SensorLang_RPM;
            }
            else if (_settings.UnitsMode == Units.Imperial)
            {
                return Resource.String.MPH;
            }
            else
            {
                return Resource.String.KPH;
            }
        }

        /// <summary>
        /// Gets mph or kph (international code)
        /// </summary>
        public static int GetSpeedAbbreviationLowercase()
        {
            if (!_settings.CurrentModel.ShowRpmAsSpeed)
            {
                return Resource.String.RPMlowercase;
            }
            else if (_settings.UnitsMode == Units.Imperial)
            {
                return Resource.String.MPHlowercase;
            }
            else
            {
                return Resource.String.KPH;
            }
        }


        /// <summary>
        /// Gives the alert-setup heading for telemetry speed, chosen by the same RPM, Imperial and
        /// other-units test as the abbreviation methods.
        /// </summary>
        internal static int GetAlertsTelemetrySpeedHeading()
        {
            if (!_settings.CurrentModel.ShowRpmAsSpeed)
            {
                return Resource.String.SetupAlertsTelRPM;
            }
            else if (_settings.UnitsMode == Units.Imperial)
            {
                return Resource.String.SetupAlertsTelMPH;
            }
            else
            {
                return Resource.String.SetupAlertsTelKPH;
            }
        }
    }
}
