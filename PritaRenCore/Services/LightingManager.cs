namespace PritaRen.Core.Services
{
    /// <summary>
    /// The transmitter's lights, switched through the CP. Does nothing while no CP service is
    /// registered.
    /// </summary>
    public class LightingManager
    {
        public void SetFlashlightState(bool enabled)
        {
            Globals.IoC.Resolve<ICPService>()?.SetFlashlightState(enabled);
        }

        public bool GetFlashlightState()
        {
            return Globals.IoC.Resolve<ICPService>()?.GetFlashlightState() ?? false;
        }
    }
}
