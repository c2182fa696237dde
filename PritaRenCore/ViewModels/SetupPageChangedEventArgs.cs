using System;

namespace PritaRen.Core.ViewModels
{
    /// <summary>The model setup moved to another page, on (forward) or back.</summary>
    public class SetupPageChangedEventArgs : EventArgs
    {
        public bool MovingForward { get; set; }
    }
}
