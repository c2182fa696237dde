using System.Collections.Generic;

using PritaRen.Core.Services;
using Android.Content.Res;

using _Microsoft.Android.Resource.Designer;

namespace PritaRen.UI.Common
{
    /* Purpose:  This is used to communicate pending warnings from the core code to the UI.
     * Here you can add new warnings and implement behavior for each warning.
     * 
     * See Warning Processor for how telemetry warnings are processed.
     */
    public class Warning
    {
        /// <summary>
        /// Names and routes a warning that core code raises for the UI to show.
        /// </summary>
        public string Name { get; set; }

        public EWarning Type { get; set; }

        public string Description { get; set; }
    }

    public class WarningManager : IWarningManager
    {
        private readonly Resources _resources;
        private readonly string _defaultWarningDesc;
        private readonly Dictionary<EWarning, Warning> _warningMap = new Dictionary<EWarning, Warning>();

        public WarningManager(Resources resources)
        {
            _resources = resources;
            // Used for any warning type that has no entry in the map.
            _defaultWarningDesc = _resources.GetString(Resource.String.WarningUnknown);
            RegisterWarningTypes();
        }

        /// <summary>
        /// Each new warning type needs an entry here, or it shows the generic unknown description.
        /// </summary>
        private void RegisterWarningTypes()
        {
            Warning warning = new Warning()
            {
                Name = "DuplicateModelMatch",
                Type = EWarning.DuplicateModelMatch,
                Description = _resources.GetString(Resource.String.WarningDuplicateModelMatch)
            };

            _warningMap[EWarning.DuplicateModelMatch] = warning;
        }

        public string GetWarningDescription(EWarning warning)
        {
            if (_warningMap.ContainsKey(warning))
            {
                return _warningMap[warning].Description;
            }
            return _defaultWarningDesc;
        }
    }
}
