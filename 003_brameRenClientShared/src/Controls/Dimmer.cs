using System.ComponentModel;

namespace brameRen.Client.Shared.Controls
{
    /// <summary>
    /// App-wide flag that the shell binds to dim the screen behind an overlay.
    /// </summary>
    public class Dimmer : INotifyPropertyChanged
    {
        private bool _isDimming;

        public static Dimmer Instance { get; } = new Dimmer();

        public bool IsDimming
        {
            get => _isDimming;
            set
            {
                if (_isDimming == value)
                {
                    return;
                }
                _isDimming = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsDimming)));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
