using System;
using PritaRen.Core.Models;

namespace PritaRen.Core.Services
{
    /// <summary>
    /// Keeps the CP in step with the settings: pushes a model whole (at the start, and when
    /// another model is activated) through the CP's model dump and setters.
    /// </summary>
    public class SettingsToCPObserver
    {
        private readonly ICPService _cpService;
        private readonly SystemSettings _settings;
        private readonly ModelManager _modelManager;

        public SettingsToCPObserver(ICPService cpService, SystemSettings settings, ModelManager modelManager)
        {
            _cpService = cpService;
            _settings = settings;
            _modelManager = modelManager;
        }

        /// <summary>
        /// Sends every value of the model that the CP holds, between the start and the push of a
        /// model dump. A CP that refuses throws SettingsToCPObserverException.
        /// </summary>
        public void PushModel(Model model)
        {
            try
            {
                _cpService.InitializeModelDump();
                _cpService.SetModelMatchId(model.ModelMatch);
                _cpService.SetModelType(model.VehicleType);
                _cpService.SetFrameRate(model.FrameRate);
                _cpService.PushModelDump();
            }
            catch (Exception e) when (!(e is SettingsToCPObserverException))
            {
                throw new SettingsToCPObserverException($"Model push failed: {e.Message}");
            }
        }

        /// <summary>From here on, an activated model is pushed whole.</summary>
        public void Start()
        {
            _modelManager.ModelActivated += (sender, args) => PushModel(_settings.CurrentModel);
        }
    }
}
