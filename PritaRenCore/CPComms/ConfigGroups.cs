namespace PritaRen.Core.CPComms
{
    /// <summary>
    /// Group ids of the CP's configuration fields.
    /// </summary>
    public static class ConfigGroups
    {
        public const byte Startup = 0xA0;
        public const byte Calibration = 0xA1;
    }

    /// <summary>
    /// Sub-groups of the startup group.
    /// </summary>
    public static class StartupGroups
    {
        /// <summary>
        /// 1 once the factory input test is passed.
        /// </summary>
        public const byte IsEnabled = 1;
    }

    /// <summary>
    /// Sub-groups of the calibration group.
    /// </summary>
    public static class CalibrationGroups
    {
        /// <summary>
        /// Whether the CP holds a calibration (a CalibrationGroup value).
        /// </summary>
        public const byte Data = 1;
    }

    public enum CalibrationGroup : byte
    {
        None = 0,
        Has = 1,
    }
}
