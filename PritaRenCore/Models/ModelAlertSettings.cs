namespace PritaRen.Core.Models
{
    /// <summary>
    /// The alerts of a model as the alerts screen lists them: the idle-up alert and the three run
    /// timers' alerts. Each is the model's own settings object, so a change is a change of the
    /// model.
    /// </summary>
    public class ModelAlertSettings
    {
        public ModelAlertSettings(Model model)
        {
            IdleUp = model.IdleUpAlertSettings;
            Timer1 = model.Timer1Settings;
            Timer2 = model.Timer2Settings;
            Timer3 = model.Timer3Settings;
        }

        public IAlertSettings IdleUp { get; }

        public IAlertSettings Timer1 { get; }

        public IAlertSettings Timer2 { get; }

        public IAlertSettings Timer3 { get; }
    }
}
