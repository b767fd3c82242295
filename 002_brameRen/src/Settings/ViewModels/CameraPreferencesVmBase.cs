/*
 * Base view models for camera preference pages: the non-generic class adds an IsEnabled that is
 * always true, and the generic class binds the derived page's preferences to a property provider.
 * Whenever PropertyProvider changes, the previous binding is disposed and
 * AppPreferences.BindProperties creates a new one for the derived type. Closing the screen sets
 * the provider to null, which disposes the binding without making a new one.
 */
using brameRen.Client.Shared.Validation;
using System.Threading.Tasks;
using System.Threading;
using brameRen.Common.Preferences;
using System.ComponentModel;
using System;

namespace brameRen.Settings.ViewModels
{
    public abstract class CameraPreferencesVmBase : ErrorContainerScreen
    {
        public virtual bool IsEnabled
        {
            get { return true; }
        }        
    }

    /// <summary>
    /// TDrived must be the deriving class itself, so the cast to TDrived in OnProviderChanged
    /// succeeds and the binding sees the derived type's properties.
    /// </summary>
    public class CameraPreferencesVmBase<TDrived, TPropertyProvider> : CameraPreferencesVmBase, IHave<TPropertyProvider>
        where TDrived : CameraPreferencesVmBase<TDrived, TPropertyProvider>
        where TPropertyProvider : class, INotifyPropertyChanged
    {
        private TPropertyProvider _propertyProvider;
        private IDisposable _boundCameraPropertyDestroyer;

        public virtual string MenuTitle
        {
            get
            {
                return DisplayName;
            }
        }

        public TPropertyProvider PropertyProvider
        {
            get { return _propertyProvider; }
            set
            {
                // An equal provider skips both the rebind and the change notification.
                if (Equals(value, _propertyProvider)) return;
                _propertyProvider = value;
                OnProviderChanged();
                NotifyOfPropertyChange(nameof(PropertyProvider));
            }
        }

        protected virtual void OnProviderChanged()
        {
            // Disposes the old binding first, even when the new provider is null.
            BoundCameraPropertyDestroyer = null;
            if (_propertyProvider == null)
            {
                return;
            }
            try
            {
                // Binding failures are swallowed, which leaves the page unbound with nothing to
                // dispose later.
                BoundCameraPropertyDestroyer =
                    AppPreferences.BindProperties((TDrived) this, _propertyProvider);
            }
            catch (Exception)
            {
            }
        }

        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            if (close)
            {
                PropertyProvider = null;
            }
            await base.OnDeactivateAsync(close, cancellationToken);
        }

        /// <summary>
        /// Write-only: assigning here is the only path that disposes the previous binding before
        /// storing the next one.
        /// </summary>
        private IDisposable BoundCameraPropertyDestroyer
        {
            set {
                _boundCameraPropertyDestroyer?.Dispose();
                _boundCameraPropertyDestroyer = value;
            }
        }
    }
}
