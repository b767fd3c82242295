/*
 * Pairs Up and Down action commands with a read-only Index, and raises collection-changed
 * notifications through INotifyCollectionChanged.
 */
using System;
using System.Collections.Specialized;
using Caliburn.Micro;
using LogoFX.Client.Mvvm.Commanding;
using LogoFX.Client.Mvvm.Model.Contracts;

namespace brameRen.Settings.AutoExposure.ViewModels
{
    public interface IOrderChanger : INotifyCollectionChanged
    {
        IActionCommand UpCommand { get; }
        IActionCommand DownCommand { get; }

        int Index { get; }
    }
}
