using System;
using System.Windows.Input;
using Caliburn.Micro;
using LogoFX.Client.Mvvm.Commanding;

namespace brameRen.Progress.ViewModels
{
    /// <summary>
    /// Counts of a batch: total, finished with failure / warning / success, and the bar position.
    /// </summary>
    public class ProgressModel : PropertyChangedBase
    {
        private int _maxValue, _total, _failed, _warning, _succeeded, _progressValue;
        private bool _isActive;

        public int MaxValue { get => _maxValue; set => Set(ref _maxValue, value); }
        public int Total { get => _total; set => Set(ref _total, value); }
        public int Failed { get => _failed; set => Set(ref _failed, value); }
        public int Warning { get => _warning; set => Set(ref _warning, value); }
        public int Succeeded { get => _succeeded; set => Set(ref _succeeded, value); }
        public int ProgressValue { get => _progressValue; set => Set(ref _progressValue, value); }
        public bool IsActive { get => _isActive; set => Set(ref _isActive, value); }
    }

    /// <summary>
    /// A progress bar with links on its failed, warning and succeeded counts.
    /// </summary>
    public class ProgressViewModel : Screen
    {
        public ProgressViewModel(ProgressModel model, Action showFailed, Action showWarnings, Action showSucceeded)
        {
            Model = model;
            ShowFailedCommand = new ActionCommand(showFailed);
            ShowWarningsCommand = new ActionCommand(showWarnings);
            ShowSucceededCommand = new ActionCommand(showSucceeded);
        }

        public ProgressModel Model { get; }
        public ICommand ShowFailedCommand { get; }
        public ICommand ShowWarningsCommand { get; }
        public ICommand ShowSucceededCommand { get; }
    }
}
