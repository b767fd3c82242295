/*
 * Auto-exposure settings: a read-only enabled flag, a settable active flag, and an observable list
 * of per-property entries.
 */
using System;
using System.ComponentModel;
using brameRen.Common.Utils;

namespace brameRen.Common.Capturing
{
    public interface IAutoExposureSettings : INotifyPropertyChanged
                                           , IDisposable
    {
        bool IsEnabled { get; }
        bool IsActive { get; set; }
        IObservableList<IAutoExposureProperty> Items { get; }
    }
}
