using System;
using Caliburn.Micro;

namespace brameRen.Client.Common.UIServices
{
    /// <summary>
    /// The application-wide progress overlay, owned by whichever activator set ActivatorId last.
    /// </summary>
    public interface IProgressService
    {
        Guid ActivatorId { get; set; }
        bool IsProgressing { get; set; }
        double MinValue { get; set; }
        double MaxValue { get; set; }
        double CurrentValue { get; set; }
        string ProgressLabel { get; set; }
        string CurrentOperationLabel { get; set; }
        void Reset();
    }

    public class ProgressService : PropertyChangedBase, IProgressService
    {
        private Guid _activatorId;
        private bool _isProgressing;
        private double _minValue, _maxValue, _currentValue;
        private string _progressLabel, _currentOperationLabel;

        public Guid ActivatorId { get => _activatorId; set => Set(ref _activatorId, value); }
        public bool IsProgressing { get => _isProgressing; set => Set(ref _isProgressing, value); }
        public double MinValue { get => _minValue; set => Set(ref _minValue, value); }
        public double MaxValue { get => _maxValue; set => Set(ref _maxValue, value); }
        public double CurrentValue { get => _currentValue; set => Set(ref _currentValue, value); }
        public string ProgressLabel { get => _progressLabel; set => Set(ref _progressLabel, value); }
        public string CurrentOperationLabel { get => _currentOperationLabel; set => Set(ref _currentOperationLabel, value); }

        // Hides the overlay and gives it up.
        public void Reset()
        {
            IsProgressing = false;
            ActivatorId = Guid.Empty;
            MinValue = MaxValue = CurrentValue = 0;
            ProgressLabel = CurrentOperationLabel = null;
        }
    }
}
