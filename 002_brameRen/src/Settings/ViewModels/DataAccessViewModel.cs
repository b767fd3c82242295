/*
 * Declares an observable holder of a settable property provider, and a removable settings screen
 * with a proxied group index, camera active and online flags, an order and a settable index.
 */
using System.ComponentModel;
using Caliburn.Micro;
using brameRen.Client.Common.Interfaces;
using brameRen.Common.Utils;

namespace brameRen.Settings.ViewModels
{
    public interface IHave<TPropertyProvider> : INotifyPropertyChanged
    {
        TPropertyProvider PropertyProvider { get; set; }
    }

    public interface ISystemPreferencesViewModel : IScreen, IRemovable
    {
        PropertyProxy<int> GroupIndex { get; }

        bool IsCameraActive { get; }

        bool IsCameraOnline { get; }

        int Order { get; }

        int Index { get; set; }
    }
}
