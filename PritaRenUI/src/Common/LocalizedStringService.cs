/*
 * Implements ILocalizedStringService by turning fixed default labels and numbered channel or
 * drive-mode slots into Android string resources, read through the Resources object passed to the
 * constructor. Each property returns one fixed resource string. Each numbered method starts from a
 * fallback resource id, lets a switch replace it for known numbers, and then reads the string. For
 * aux names and abbreviations, an unmatched number returns the DashboardSetupAux text unchanged.
 * For drive modes, an unmatched number returns the SettingsModelDefaultName text followed by a
 * space and the number. Nothing is cached, so each call reads the resource again.
 */
using Android.Content.Res;
using PritaRen.Core.Services;
using _Microsoft.Android.Resource.Designer;

namespace PritaRen.UI.Common
{
    public class LocalizedStringService : ILocalizedStringService
    {
        /// <summary>
        /// Only the constructor assigns this field, and every member dereferences it with the
        /// null-forgiving operator. A null Resources argument is therefore accepted at construction
        /// and fails with a NullReferenceException on the first lookup.
        /// </summary>
        Resources? _resources;

        public LocalizedStringService(Resources resources)
        {
            _resources = resources;
        }

        /// <summary>
        /// Each get performs a new GetString lookup, so the text follows whatever configuration the
        /// Resources object holds at call time. The returned string is forced non-null with the
        /// null-forgiving operator.
        /// </summary>
        public string DefaultUsername
        {
            get
            {
                return _resources!.GetString(Resource.String.SettingsUsernameDefault)!;
            }
        }

        public string DefaultDriveModeName
        {
            get
            {
                return _resources!.GetString(Resource.String.DriveMode)!;
            }
        }

        public string DefaultModelName
        {
            get
            {
                return _resources!.GetString(Resource.String.SettingsModelDefaultName)!;
            }
        }

        public string DefaultMixName
        {
            get
            {
                return _resources!.GetString(Resource.String.SettingsMixDefaultName)!;
            }

        }

        public string DefaultVirtualSwitchName
        {
            get
            {
                return _resources!.GetString(Resource.String.SettingsVirtualSwitchDefaultName)!;
            }
        }

        /// <summary>
        /// Channels 1 to 5 each have their own resource. Any other number, including 0 or a
        /// negative value, keeps the initial DashboardSetupAux id, and no number is appended, so
        /// every out-of-range channel gets the same label.
        /// </summary>
        public string DefaultMotorcycleAuxName(int channelNumber)
        {
            int resourceNumber = Resource.String.DashboardSetupAux;

            switch (channelNumber) {
                case 1:
                    resourceNumber = Resource.String.LongNameAX1;
                    break;
                case 2:
                    resourceNumber = Resource.String.Label_FlywheelESC;
                    break;
                case 3:
                    resourceNumber = Resource.String.Label_FrontBrakeTrim;
                    break;
                case 4:
                    resourceNumber = Resource.String.Label_MS6XGain;
                    break;
                case 5:
                    resourceNumber = Resource.String.Label_FrontBrakeTravel;
                    break;
            }

            return _resources!.GetString(resourceNumber)!;
        }

        public string DefaultMotorcycleAuxAbbr(int channelNumber)
        {
            // Must stay paired with DefaultMotorcycleAuxName: each channel's abbreviation is the
            // short form of the same-numbered long name, so reordering one switch without the
            // other mismatches labels.
            int resourceNumber = Resource.String.DashboardSetupAux;

            switch (channelNumber) {
                case 1:
                    resourceNumber = Resource.String.AbbrAX1;
                    break;
                case 2:
                    resourceNumber = Resource.String.Abbr_FlywheelESC;
                    break;
                case 3:
                    resourceNumber = Resource.String.Abbr_FrontBrakeTrim;
                    break;
                case 4:
                    resourceNumber = Resource.String.Abbr_MS6XGain;
                    break;
                case 5:
                    resourceNumber = Resource.String.Abbr_FrontBrakeTravel;
                    break;
            }

            return _resources!.GetString(resourceNumber)!;
        }

        /// <summary>
        /// Modes 1 to 3 have named resources. Mode 4, for example, keeps SettingsModelDefaultName
        /// and returns that text followed by " 4".
        /// </summary>
        public string DefaultMotorcycleDriveModeName(int mode)
        {
            int resourceNumber = Resource.String.SettingsModelDefaultName;

            switch (mode) {
                case 1:
                    resourceNumber = Resource.String.Name_OffRoadMode;
                    break;
                case 2:
                    resourceNumber = Resource.String.Name_OnRoadMode;
                    break;
                case 3:
                    resourceNumber = Resource.String.Name_WheelieMode;
                    break;
            }

            // The fallback is detected by comparing resource ids rather than with a flag. This
            // works because the case resources are distinct generated ids, so only an unmatched
            // mode still holds SettingsModelDefaultName.
            if (resourceNumber == Resource.String.SettingsModelDefaultName) {
                return $"{_resources!.GetString(resourceNumber)!} {mode}";
            }

            return _resources!.GetString(resourceNumber)!;
        }

        /// <summary>
        /// Follows the same pattern as DefaultMotorcycleDriveModeName but has four named modes.
        /// Mode 4 returns Name_SLTDSC_HighDSC here, and mode 5 is the first to get the numbered
        /// fallback.
        /// </summary>
        public string DefaultSLTDSCDriveModeName(int mode)
        {
            int resourceNumber = Resource.String.SettingsModelDefaultName;

            switch (mode) {
                case 1:
                    resourceNumber = Resource.String.Name_SLTDSC_NoDSC;
                    break;
                case 2:
                    resourceNumber = Resource.String.Name_SLTDSC_LowDSC;
                    break;
                case 3:
                    resourceNumber = Resource.String.Name_SLTDSC_MediumDSC;
                    break;
                case 4:
                    resourceNumber = Resource.String.Name_SLTDSC_HighDSC;
                    break;
            }

            if (resourceNumber == Resource.String.SettingsModelDefaultName) {
                return $"{_resources!.GetString(resourceNumber)!} {mode}";
            }

            return _resources!.GetString(resourceNumber)!;
        }

        /// <summary>
        /// Has three named modes. Mode 0 returns the default model name followed by " 0".
        /// </summary>
        public string DefaultSLT4WSDriveModeName(int mode)
        {
            int resourceNumber = Resource.String.SettingsModelDefaultName;

            switch (mode) {
                case 1:
                    resourceNumber = Resource.String.Name_SLT4WS_Front;
                    break;
                case 2:
                    resourceNumber = Resource.String.Name_SLT4WS_Crab;
                    break;
                case 3:
                    resourceNumber = Resource.String.Name_SLT4WS_AWS;
                    break;
            }

            if (resourceNumber == Resource.String.SettingsModelDefaultName) {
                return $"{_resources!.GetString(resourceNumber)!} {mode}";
            }

            return _resources!.GetString(resourceNumber)!;
        }

        /// <summary>
        /// Channel 1 shares the LongNameAX1 resource with DefaultMotorcycleAuxName. As in the
        /// motorcycle method, an unmatched channel falls back to the DashboardSetupAux text with no
        /// number appended.
        /// </summary>
        public string DefaultLMTAuxName(int channelNumber)
        {
            int resourceNumber = Resource.String.DashboardSetupAux;

            switch (channelNumber) {
                case 1:
                    resourceNumber = Resource.String.LongNameAX1;
                    break;
                case 2:
                    resourceNumber = Resource.String.LongNameAX2;
                    break;
                case 3:
                    resourceNumber = Resource.String.Name_DriveModes;
                    break;
                case 4:
                    resourceNumber = Resource.String.Name_TargetAngle;
                    break;
                case 5:
                    resourceNumber = Resource.String.Name_RollTrim;
                    break;
            }

            return _resources!.GetString(resourceNumber)!;
        }

        /// <summary>
        /// Must keep the same channel numbering as DefaultLMTAuxName so that each abbreviation
        /// lines up with its long name. Channels 3 to 5 read the matching resources whose names end
        /// in Abbr.
        /// </summary>
        public string DefaultLMTAuxAbbr(int channelNumber)
        {
            int resourceNumber = Resource.String.DashboardSetupAux;

            switch (channelNumber) {
                case 1:
                    resourceNumber = Resource.String.AbbrAX1;
                    break;
                case 2:
                    resourceNumber = Resource.String.AbbrAX2;
                    break;
                case 3:
                    resourceNumber = Resource.String.Name_DriveModesAbbr;
                    break;
                case 4:
                    resourceNumber = Resource.String.Name_TargetAngleAbbr;
                    break;
                case 5:
                    resourceNumber = Resource.String.Name_RollTrimAbbr;
                    break;
            }

            return _resources!.GetString(resourceNumber)!;
        }

        /// <summary>
        /// Has three named modes, and any other value uses the numbered default-model fallback.
        /// Mode -1, for example, returns the default model name followed by " -1".
        /// </summary>
        public string DefaultLMTDriveModeName(int mode)
        {
            int resourceNumber = Resource.String.SettingsModelDefaultName;

            switch (mode) {
                case 1:
                    resourceNumber = Resource.String.Name_LMT_Freestyle;
                    break;
                case 2:
                    resourceNumber = Resource.String.Name_LMT_Wheelie;
                    break;
                case 3:
                    resourceNumber = Resource.String.Name_LMT_Unlimited;
                    break;
            }

            if (resourceNumber == Resource.String.SettingsModelDefaultName) {
                return $"{_resources!.GetString(resourceNumber)!} {mode}";
            }

            return _resources!.GetString(resourceNumber)!;
        }
    }
}
