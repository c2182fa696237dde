using System;
using System.Collections.Generic;
using PritaRen.Core.Utils;
using PritaRen.Core.Models;

namespace PritaRen.Core.Services
{
    /// <summary>
    /// Keeps the models and which one is in use. They are stored together in Models.json in
    /// Globals.PritaRenDataPath (the models and the index of the current one): read back when the
    /// manager is made, written when the app asks for its settings to
    /// be persisted (SettingsPersistedMessage). With no stored models, a new default model is made.
    /// The current model is set as SystemSettings.CurrentModel.
    /// </summary>
    public class ModelManager : IListener<SettingsPersistedMessage>
    {
        public const string FileName = "Models.json";
        private const int DefaultDriveModeCount = 3;

        private readonly object _lock = new object();
        private readonly SystemSettings _settings;
        private List<Model> _models = new List<Model>();
        private int _currentIndex;

        /// <summary>
        /// Raised after a model was made the current one.
        /// </summary>
        public event EventHandler ModelActivated;

        public ModelManager()
        {
            _settings = Globals.IoC.Resolve<SystemSettings>();
            Load();
            if (_models.Count == 0)
            {
                _models.Add(CreateModel());
                _currentIndex = 0;
            }
            _currentIndex = Math.Clamp(_currentIndex, 0, _models.Count - 1);
            _settings.CurrentModel = _models[_currentIndex];
            Globals.IoC.Resolve<IMessageService>()?.AddListener(this);
        }

        /// <summary>
        /// A new model with the default name and drive modes, and a model match id no other model
        /// uses.
        /// </summary>
        private Model CreateModel()
        {
            var strings = Globals.IoC.Resolve<ILocalizedStringService>();
            var model = new Model();
            lock (_lock)
            {
                model.Name = $"{strings?.DefaultModelName ?? "Model"} {_models.Count + 1}";
                while (_models.Exists(m => m.ModelMatch == model.ModelMatch) && model.ModelMatch < byte.MaxValue)
                {
                    model.ModelMatch++;
                }
            }
            for (int i = 1; i <= DefaultDriveModeCount; i++)
            {
                model.DriveModes.Add(new DriveMode { Name = $"{strings?.DefaultDriveModeName ?? "Drive Mode"} {i}" });
            }
            return model;
        }

        private void Load()
        {
            var stored = new StoredModels();
            if (DataFile.Populate(FileName, stored))
            {
                _models = stored.Models ?? new List<Model>();
                _currentIndex = stored.CurrentIndex;
            }
        }

        public void Save()
        {
            lock (_lock)
            {
                DataFile.Write(FileName, new StoredModels { CurrentIndex = _currentIndex, Models = _models });
            }
        }

        public void MessageReceived(SettingsPersistedMessage message)
        {
            Save();
        }

        private class StoredModels
        {
            public int CurrentIndex { get; set; }

            public List<Model> Models { get; set; }
        }
    }
}
