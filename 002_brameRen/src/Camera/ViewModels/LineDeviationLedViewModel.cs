using LogoFX.Client.Mvvm.ViewModel;

namespace brameRen.Camera.ViewModels
{
    /// <summary>
    /// Represents a single LED in the LineDeviation control
    /// </summary>
    public sealed class LineDeviationLedViewModel : ViewModelBase
    {
        public string Context { get; set; }
    }
}
