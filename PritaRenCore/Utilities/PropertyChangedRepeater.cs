using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace PritaRen.Core.Utilities
{
    /// <summary>
    /// Base of objects that tell listeners when one of their properties changes.
    /// </summary>
    public abstract class PropertyChangedRepeater : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private readonly Dictionary<string, (INotifyPropertyChanged Child, PropertyChangedEventHandler Handler)> _repeated =
            new Dictionary<string, (INotifyPropertyChanged, PropertyChangedEventHandler)>();

        /// <summary>
        /// Raises the changes of the object held under that name as changes of this one, named
        /// "name.Property" (so a change deep down reads "A.B.C"); a new object under the name takes
        /// the place of the one before.
        /// </summary>
        protected void Repeat(string name, INotifyPropertyChanged child)
        {
            if (_repeated.TryGetValue(name, out var old))
            {
                if (ReferenceEquals(old.Child, child))
                {
                    return;
                }
                old.Child.PropertyChanged -= old.Handler;
                _repeated.Remove(name);
            }
            if (child != null)
            {
                PropertyChangedEventHandler handler = (sender, e) => RaisePropertyChanged($"{name}.{e.PropertyName}");
                child.PropertyChanged += handler;
                _repeated[name] = (child, handler);
            }
        }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Stores the value and raises PropertyChanged when it differs from the stored one.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }
            field = value;
            RaisePropertyChanged(propertyName);
            return true;
        }
    }
}
