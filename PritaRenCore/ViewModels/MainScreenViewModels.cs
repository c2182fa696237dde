using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using PritaRen.Core.Models;
using PritaRen.Core.Services;

namespace PritaRen.Core.ViewModels
{
    public class SplashScreenViewModel : PritaRenViewModel
    {
    }

    /// <summary>
    /// What the main screen opens with: the content page, and the dashboard page shown first.
    /// Started with no arguments (from the splash screen), it opens the dashboard.
    /// </summary>
    public class MainViewModelArgs
    {
        public FragmentId InitialFrag { get; set; } = FragmentId.dashboard;

        public DashboardPage Page { get; set; } = DashboardPage.Dashboard;
    }

    /// <summary>View model of the main screen, set from its <see cref="MainViewModelArgs"/>.</summary>
    public class MainViewModel : PritaRenViewModel
    {
        public FragmentId InitialFrag { get; set; } = FragmentId.dashboard;

        public DashboardPage Page { get; set; } = DashboardPage.Dashboard;
    }

    /// <summary>How the model setup screen is opened.</summary>
    public class ModelSetupViewModelArgs
    {
        public SetupMode SetupMode { get; set; }
    }

    public class ModelSetupViewModel : PritaRenViewModel
    {
    }

    /// <summary>
    /// The dashboard's pager: the page on show, and the page to show next time it is built (set by
    /// the main screen, used once). One instance lives as long as the app, so the page shown is
    /// kept while the dashboard is away.
    /// </summary>
    public class DashboardViewModel : PritaRenViewModel
    {
        public DashboardPage CurrentPage { get; set; } = DashboardPage.Dashboard;

        public DashboardPage? DefaultPage { get; set; }
    }

    public class DashboardHomeViewModel : PritaRenViewModel
    {
    }

    public class DashboardMonitorViewModel : PritaRenViewModel
    {
    }

    /// <summary>The setup page's buttons: AVC setup is offered for a model with AVC active.</summary>
    public class DashboardSetupViewModel : PritaRenViewModel
    {
        [JsonIgnore]
        public bool ShowAVCButton => CurrentModel.AvcActive;
    }

    /// <summary>The model list: picking the model in use, adding, importing, and the one to edit.</summary>
    public class ModelManagmentViewModel : PritaRenViewModel
    {
        private ModelManager Manager => Globals.IoC.Resolve<ModelManager>();

        [JsonIgnore]
        public IReadOnlyList<Model> Models => Manager.Models;

        public bool CanCreate() => Manager.CanCreate;

        public bool ActivateModel(Model model)
        {
            Manager.Activate(model);
            return true;
        }

        /// <summary>The model properties screen opened next edits this model.</summary>
        public void EditModel(Model model) => ModelPropertiesViewModel.Editing = model;

        public bool ImportModel(string json) => Manager.Import(json);

        public string GetWarningDescription(EWarning warning) => Globals.IoC.Resolve<IWarningManager>().GetWarningDescription(warning);
    }

    /// <summary>
    /// One model's properties, the model picked on the model list (else the one in use): its
    /// name, picture and colour, and its export, copy, reset and removal.
    /// </summary>
    public class ModelPropertiesViewModel : PritaRenViewModel
    {
        internal static Model Editing { get; set; }

        private ModelManager Manager => Globals.IoC.Resolve<ModelManager>();

        [JsonIgnore]
        public Model EditingModel => Editing != null && Manager.Models.Contains(Editing) ? Editing : CurrentModel;

        public void UpdateColor(string colorHex) => EditingModel.ModelColorHex = colorHex;

        public string GetEditingModelBackupJson() => ModelManager.ToJson(EditingModel);

        public bool CanDelete() => Manager.Models.Count > 1;

        public bool Delete() => Manager.Delete(EditingModel);

        public bool Duplicate() => Manager.Duplicate(EditingModel);

        public void Reset() => Editing = Manager.Reset(EditingModel);
    }

    /// <summary>The app's settings screen: the settings themselves, and their backup and restore.</summary>
    public class SettingsViewModel : PritaRenViewModel
    {
        public string GetBackupAsJson() => Globals.IoC.Resolve<ModelManager>().GetBackupJson();

        public void RestoreBackupFromJson(string json) => Globals.IoC.Resolve<ModelManager>().RestoreBackup(json);
    }

    public class OverlayPermissionsViewModel : PritaRenViewModel
    {
    }

    public class OverlayPageOneViewModel : PritaRenViewModel
    {
    }

    public class OverlayPageTwoViewModel : PritaRenViewModel
    {
    }

    public class OverlayPageThreeViewModel : PritaRenViewModel
    {
    }
}
