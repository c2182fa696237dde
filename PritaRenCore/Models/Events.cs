using System;

namespace PritaRen.Core.Models
{
    public enum ClickType
    {
        /// <summary>
        /// A control was pressed, or a trim was stepped.
        /// </summary>
        Click,
        Regular = Click,
        Single = Click,
        SINGLE = Click,
        ButtonPushDown = Click,
        /// <summary>
        /// A control was let go.
        /// </summary>
        Release,
        /// <summary>
        /// A switch was moved to another position.
        /// </summary>
        Toggle,
        /// <summary>
        /// The trims were read from the CP again.
        /// </summary>
        Initialized,

        /// <summary>
        /// Other names of Click: a control's press, a trim's step.
        /// </summary>
        Press = Click,
        TrimChanged = Click,
    }

    /// <summary>
    /// A control of the transmitter was clicked, let go or stepped.
    /// </summary>
    public class ClickEventArgs : EventArgs
    {
        public ClickEventArgs(Trimmer trimmer, ClickType clickType)
        {
            Trimmer = trimmer;
            ClickType = clickType;
        }

        public Trimmer Trimmer { get; }

        public ClickType ClickType { get; }
    }

    public class PowerButtonEventArgs : EventArgs
    {
        public PowerButtonEventArgs(PwrClickType clickType)
        {
            ClickType = clickType;
        }

        public PwrClickType ClickType { get; }
    }
}
