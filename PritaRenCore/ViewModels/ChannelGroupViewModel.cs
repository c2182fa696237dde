using System.Collections.Generic;
using System.ComponentModel;
using PritaRen.Core.Models;

namespace PritaRen.Core.ViewModels
{
    /// <summary>
    /// View model of a screen that edits a group of channels (steering, throttle, an aux
    /// channel): the channels, and the live output of the first three while the screen shows.
    /// </summary>
    public class ChannelGroupViewModel : PritaRenViewModel
    {
        public ChannelGroupViewModel()
        {
            PropertyChanged += HandleViewShowingChanged;
        }

        public List<Channel> Channels { get; protected set; } = new List<Channel>();

        public int FirstOutputMonitor => OutputMonitor(0);

        public int SecondOutputMonitor => OutputMonitor(1);

        public int ThirdOutputMonitor => OutputMonitor(2);

        private int OutputMonitor(int index)
        {
            return index < Channels.Count ? MonitorStatus.Percent(Channels[index].ServoNumber, true) : 0;
        }

        private void HandleViewShowingChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IsViewShowing))
            {
                MonitorStatus.PropertyChanged -= HandleMonitorChanged;
                if (IsViewShowing)
                {
                    MonitorStatus.PropertyChanged += HandleMonitorChanged;
                }
            }
        }

        protected virtual void HandleMonitorChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "MONITOR_DATA")
            {
                RaisePropertyChanged(nameof(FirstOutputMonitor));
                RaisePropertyChanged(nameof(SecondOutputMonitor));
                RaisePropertyChanged(nameof(ThirdOutputMonitor));
            }
        }
    }

    /// <summary>
    /// View model of the aux channel setup screen: the channel group holds the aux channel being
    /// edited at ChannelIndex.
    /// </summary>
    public class SetupAuxViewModel : ChannelGroupViewModel
    {
        public int ChannelIndex { get; set; }

        /// <summary>
        /// The aux channel being edited (1 is the first), from the screen's SetupAuxViewModelArgs.
        /// </summary>
        public int AuxChannelNum { get; set; }

        /// <summary>
        /// The aux channel's function settings in the current drive mode.
        /// </summary>
        public AuxSettings Values { get; private set; }

        /// <summary>
        /// Takes the aux channel from the arguments: the channel group holds its channel, and
        /// Values its settings.
        /// </summary>
        public override void InitFromBundle(string json)
        {
            base.InitFromBundle(json);
            Channels = new List<Channel> { CurrentModel.GetOrAddAuxChannel(AuxChannelNum) };
            ChannelIndex = 0;
            Values = CurrentModel.GetOrAddAuxChannelSettings(AuxChannelNum);
        }
    }
}
