using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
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

        /// <summary>
        /// Each model needs a model match id of its own, and the ids are the values of a byte
        /// below its maximum, so this many models at the most.
        /// </summary>
        public const int MaxModels = byte.MaxValue;

        private static readonly JsonSerializerSettings CopySettings = new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace };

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

        public IReadOnlyList<Model> Models
        {
            get
            {
                lock (_lock)
                {
                    return _models.ToList();
                }
            }
        }

        public bool CanCreate => Models.Count < MaxModels;

        /// <summary>Makes the model the one in use, and stores that.</summary>
        public void Activate(Model model)
        {
            lock (_lock)
            {
                _currentIndex = _models.IndexOf(model);
            }
            _settings.CurrentModel = model;
            Save();
            ModelActivated?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Adds a model made elsewhere (the setup wizard, an import, a copy) after the others, with
        /// a model match id no other model uses; false when there are as many models as can be.
        /// </summary>
        public bool Add(Model model)
        {
            lock (_lock)
            {
                if (_models.Count >= MaxModels)
                {
                    return false;
                }
                if (_models.Exists(m => m.ModelMatch == model.ModelMatch))
                {
                    // The lowest id no model uses; there is one, as there are fewer models than ids.
                    model.ModelMatch = (byte)Enumerable.Range(0, MaxModels).First(id => !_models.Exists(m => m.ModelMatch == id));
                }
                model.SortOrder = _models.Count + 1;
                _models.Add(model);
            }
            Save();
            return true;
        }

        /// <summary>A new model with the default settings, not yet added.</summary>
        public Model NewModel() => CreateModel();

        /// <summary>A copy of the model added after the others; false at the maximum count.</summary>
        public bool Duplicate(Model model)
        {
            var copy = FromJson(ToJson(model));
            copy.ModelMatch = 0;
            return Add(copy);
        }

        /// <summary>
        /// Removes the model, never the last one; when it was in use, the first model left is
        /// activated.
        /// </summary>
        public bool Delete(Model model)
        {
            bool wasCurrent;
            lock (_lock)
            {
                if (_models.Count <= 1 || !_models.Remove(model))
                {
                    return false;
                }
                wasCurrent = _settings.CurrentModel == model;
                _currentIndex = Math.Max(0, _models.IndexOf(_settings.CurrentModel));
            }
            if (wasCurrent)
            {
                Activate(_models[0]);
            }
            else
            {
                Save();
            }
            return true;
        }

        /// <summary>Puts the model's settings back to the defaults; it keeps its name, id and place.</summary>
        public Model Reset(Model model)
        {
            var fresh = CreateModel();
            fresh.Name = model.Name;
            return Replace(model, fresh) ? fresh : model;
        }

        /// <summary>
        /// Puts the updated model in the place of the stored one (keeping its id and place), and
        /// in use when that one was; false when the model is not one of these.
        /// </summary>
        public bool Replace(Model model, Model updated)
        {
            updated.ModelMatch = model.ModelMatch;
            updated.SortOrder = model.SortOrder;
            lock (_lock)
            {
                int index = _models.IndexOf(model);
                if (index < 0)
                {
                    return false;
                }
                _models[index] = updated;
            }
            if (_settings.CurrentModel == model)
            {
                Activate(updated);
            }
            else
            {
                Save();
            }
            return true;
        }

        /// <summary>The model as the JSON of an export file.</summary>
        public static string ToJson(Model model) => JsonConvert.SerializeObject(model, Formatting.Indented);

        /// <summary>
        /// A model read from an export file, or null when the text is not one (not JSON, or JSON
        /// without a model's name and drive modes).
        /// </summary>
        public static Model FromJson(string json)
        {
            try
            {
                var model = string.IsNullOrWhiteSpace(json) ? null : JsonConvert.DeserializeObject<Model>(json, CopySettings);
                return model?.Name == null || model.DriveModes.Count == 0 ? null : model;
            }
            catch (JsonException)
            {
                return null;
            }
        }

        /// <summary>Adds the model of an export file; false when it is not one or no more fit.</summary>
        public bool Import(string json)
        {
            var model = FromJson(json);
            return model != null && Add(model);
        }

        /// <summary>All the settings and models, as a backup file holds them.</summary>
        public string GetBackupJson()
        {
            lock (_lock)
            {
                return JsonConvert.SerializeObject(new Backup { Settings = Newtonsoft.Json.Linq.JObject.FromObject(_settings), CurrentIndex = _currentIndex, Models = _models }, Formatting.Indented);
            }
        }

        /// <summary>
        /// Takes the settings and models of a backup file in place of these, and stores them;
        /// throws when the text is not a backup.
        /// </summary>
        public void RestoreBackup(string json)
        {
            var backup = JsonConvert.DeserializeObject<Backup>(json, CopySettings);
            if (backup?.Models == null || backup.Models.Count == 0 || backup.Settings == null)
            {
                throw new InvalidOperationException("The file is not a settings backup.");
            }
            JsonConvert.PopulateObject(backup.Settings.ToString(), _settings, CopySettings);
            lock (_lock)
            {
                _models = backup.Models;
                _currentIndex = Math.Clamp(backup.CurrentIndex, 0, _models.Count - 1);
            }
            _settings.CurrentModel = _models[_currentIndex];
            _settings.Save();
            Save();
        }

        /// <summary>Stores the models as the app closes.</summary>
        public void OnAppShutdown()
        {
            Save();
        }

        /// <summary>
        /// A new model with the default name and drive modes; Add gives it a model match id of
        /// its own.
        /// </summary>
        private Model CreateModel()
        {
            var strings = Globals.IoC.Resolve<ILocalizedStringService>();
            var model = new Model();
            lock (_lock)
            {
                model.Name = $"{strings?.DefaultModelName ?? "Model"} {_models.Count + 1}";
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

        private class Backup
        {
            public Newtonsoft.Json.Linq.JObject Settings { get; set; }

            public int CurrentIndex { get; set; }

            public List<Model> Models { get; set; }
        }

        private class StoredModels
        {
            public int CurrentIndex { get; set; }

            public List<Model> Models { get; set; }
        }
    }
}
