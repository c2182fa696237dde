using System;

namespace PritaRen.Core.Services
{
    /// <summary>The model's settings could not be brought to the CP.</summary>
    public class SettingsToCPObserverException : Exception
    {
        public SettingsToCPObserverException(string message) : base(message)
        {
        }
    }
}
