// Stand-in for LogoFX.Client.Core's NotifyPropertyChangedBase<T>: raises PropertyChanged by caller name.
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace LogoFX.Client.Core
{
    public abstract class NotifyPropertyChangedBase<T> : INotifyPropertyChanged where T : NotifyPropertyChangedBase<T>
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyOfPropertyChange([CallerMemberName] string propertyName = "") =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
