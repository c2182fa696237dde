/*
 * Picks the word used for the braking feature and formats it into resource strings or raw text:
 * the reverse label when the model is reverse capable, otherwise the brake label. Both labels are
 * read once in the constructor. The model comes either from the caller or from the current model
 * in SystemSettings.
 */
using Android.Content.Res;

using PritaRen.Core;
using PritaRen.Core.Models;
namespace PritaRen.UI.Common
{
    public class ModelFeatureStringService
    {
        private Resources _resources;
        private SystemSettings _settings;


        private string _brakeString;
        private string _reverseString;

        public ModelFeatureStringService(Resources resources)
        {
            _resources = resources;
            _settings = Globals.IoC.Resolve<SystemSettings>();
            _reverseString = resources.GetString(Resource.String.Label_Reverse);
            _brakeString = resources.GetString(Resource.String.Brake);

        }

        public string FormatBrakeString(int stringResId)
        {
            return _resources.GetString(stringResId, BrakeString);

        }

        public string FormatBrakeStringFromModel(int stringResId, Model model)
        {
            return _resources.GetString(stringResId, GetBrakeString(model));
        }

        public string FormatBrakeStringFromModel(string theString, Model model)
        {
            // For text already loaded from resources, substitutes every occurrence of the
            // positional placeholder %1$s by plain replacement.
            return theString.Replace("%1$s", GetBrakeString(model));
        }


        public string BrakeString
        {
            // Reads the current model on each access, so the result follows model changes in the
            // settings.
            get { return GetBrakeString( _settings.CurrentModel); }
        }

        private string GetBrakeString( Model model)
        {
            if (model.ReverseCapable)
            {
                return _reverseString;
            }
            else
            {
                return _brakeString;
            }
        }
    }
}
