/*
 * Settings screen for the camera capture mode, whose CaptureMode proxy is bound through
 * AppPreferences to the app core's CaptureMode preference, with Fms as the default value. Binding
 * first runs in the constructor. Closing the screen disposes the bindings and sets the list to
 * null, and the next activation binds again and refreshes every property. IsCaptureModeEnabled is
 * a read proxy of the app core flag, created once on initialize.
 */
using System;
using System.Threading.Tasks;
using System.Threading;
using System.Collections.Generic;
using Caliburn.Micro;
using brameRen.Client.Common.UIServices;
using brameRen.Common.Core;
using brameRen.Common.Preferences;
using brameRen.Common.Utils;
using brameRen.Common.Capturing;
using System.Windows.Input;
using LogoFX.Core;

namespace brameRen.Settings.ViewModels
{
    [SystemContainer(typeof(Properties.Settings), "Default.System")]
    public class CaptureModeViewModel : Screen
    {
        private readonly IAppCore _appCore;

	    private IEnumerable<IDisposable> _boundPropertyDestroyers;

        public CaptureModeViewModel()
        {
            _appCore = UIServicesContext.Current.GetService<IAppCore>();
            BindPreferences();
        }

        /// <summary>
        /// Binding happens in the constructor, and again when a closed screen is reopened. If it
        /// throws, the list is still assigned, possibly empty, so the dispose on close has
        /// something to iterate.
        /// </summary>
        private void BindPreferences()
        {
            var boundPropertyDestroyers = new List<IDisposable>();

            try
            {
                // Bind public preferences
                boundPropertyDestroyers.Add(AppPreferences.BindProperties(this, _appCore));
            }
            catch (Exception) { /* Nop */ }
            finally
            {
                _boundPropertyDestroyers = boundPropertyDestroyers;
            }
        }


        [PrefsProperty("brameRen.Screens.Settings.CaptureMode", typeof(IAppCore), nameof(IAppCore.CaptureMode), DefaultPreferenceValue = nameof(CameraCaptureMode.Fms))]
        public PropertyProxy<CameraCaptureMode> CaptureMode { get; private set; }

        public PropertyProxy<bool> IsCaptureModeEnabled { get; private set; }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            await base.OnActivateAsync(cancellationToken);
            // A null list marks a screen that was closed; on the first activation the
            // constructor's bindings are still held, so nothing is bound twice.
            if (_boundPropertyDestroyers != null) return;
            BindPreferences();
            // Refresh raises change notifications for all properties, so views pick up the newly
            // bound proxy.
            Refresh();
        }

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            await base.OnInitializeAsync(cancellationToken);
            // Created once on initialize and not rebuilt when the screen is reopened.
            IsCaptureModeEnabled = PropertyProxy.Create(_appCore, core => core.IsCaptureModeEnabled);
        }

        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            if(close && _boundPropertyDestroyers != null)
            {
                // Each binding is disposed once, then the list is cleared so that the next
                // activation knows to bind again.
                _boundPropertyDestroyers.ForEach(disposable => disposable.Dispose());
                _boundPropertyDestroyers = null;
            }
            await base.OnDeactivateAsync(close, cancellationToken);
        }
    }
}
