using System;
using System.ComponentModel;
using Caliburn.Micro;

namespace brameRen.Client.Common.LayoutManagers
{
    /// <summary>
    /// Room the main window leaves on one axis, from least to most. None: no responsive reduction.
    /// </summary>
    public enum ResponsiveModeEnum
    {
        Minimal1,
        ResponsiveMode3,
        X2,
        Full,
        None
    }

    public class LayoutManagerEventArgs : EventArgs
    {
        public LayoutManagerEventArgs(ResponsiveModeEnum verticalResponsiveStatus, ResponsiveModeEnum horizontalResponsiveStatus)
        {
            VerticalResponsiveStatus = verticalResponsiveStatus;
            HorizontalResponsiveStatus = horizontalResponsiveStatus;
        }

        public ResponsiveModeEnum VerticalResponsiveStatus { get; }
        public ResponsiveModeEnum HorizontalResponsiveStatus { get; }
    }

    /// <summary>
    /// Size of the main window's content, reported by the shell view.
    /// </summary>
    public interface IWindowResolutionProvider : INotifyPropertyChanged
    {
        double Width { get; }
        double Height { get; }
        void SetSize(double width, double height);
    }

    public class WindowResolutionProvider : PropertyChangedBase, IWindowResolutionProvider
    {
        public double Width { get; private set; }
        public double Height { get; private set; }

        public void SetSize(double width, double height)
        {
            Width = width;
            Height = height;
            NotifyOfPropertyChange(nameof(Width));
            NotifyOfPropertyChange(nameof(Height));
        }
    }

    /// <summary>
    /// Responsive layout state of the capture screen, and the one camera tile expanded to the whole screen.
    /// </summary>
    public interface ILayoutAgent : INotifyPropertyChanged
    {
        event EventHandler<LayoutManagerEventArgs> LayoutChanged;
        ResponsiveModeEnum VerticalResponsiveStatus { get; }
        ResponsiveModeEnum HorizontalResponsiveStatus { get; }
        bool IsInResponsiveMode { get; }
        bool IsExpandAvailable { get; }
        bool IsInExpandedMode { get; }
        object ExpandedViewModel { get; }
        /// <summary>
        /// Expands the given view model; null returns to the grid.
        /// </summary>
        void ExpandLayout(object viewModel);
    }

    public class LayoutAgent : PropertyChangedBase, ILayoutAgent
    {
        // Upper bounds (device-independent pixels) of Minimal1, ResponsiveMode3, X2 and Full.
        private static readonly double[] VerticalSteps = { 600, 800, 1000, 1200 };
        private static readonly double[] HorizontalSteps = { 800, 1100, 1400, 1800 };
        private readonly IWindowResolutionProvider _resolution;
        private object _expandedViewModel;

        public LayoutAgent(IWindowResolutionProvider resolution)
        {
            _resolution = resolution;
            _resolution.PropertyChanged += (s, e) => Update();
        }

        public event EventHandler<LayoutManagerEventArgs> LayoutChanged;

        public ResponsiveModeEnum VerticalResponsiveStatus { get; private set; } = ResponsiveModeEnum.None;
        public ResponsiveModeEnum HorizontalResponsiveStatus { get; private set; } = ResponsiveModeEnum.None;
        public bool IsInResponsiveMode => VerticalResponsiveStatus != ResponsiveModeEnum.None || HorizontalResponsiveStatus != ResponsiveModeEnum.None;
        public bool IsExpandAvailable => VerticalResponsiveStatus > ResponsiveModeEnum.Minimal1 && HorizontalResponsiveStatus > ResponsiveModeEnum.Minimal1;
        public bool IsInExpandedMode => _expandedViewModel != null;
        public object ExpandedViewModel => _expandedViewModel;

        public void ExpandLayout(object viewModel)
        {
            if (ReferenceEquals(_expandedViewModel, viewModel)) return;
            _expandedViewModel = viewModel;
            NotifyOfPropertyChange(nameof(ExpandedViewModel));
            NotifyOfPropertyChange(nameof(IsInExpandedMode));
        }

        private void Update()
        {
            var vertical = Status(_resolution.Height, VerticalSteps);
            var horizontal = Status(_resolution.Width, HorizontalSteps);
            if (vertical == VerticalResponsiveStatus && horizontal == HorizontalResponsiveStatus) return;
            VerticalResponsiveStatus = vertical;
            HorizontalResponsiveStatus = horizontal;
            Refresh();
            LayoutChanged?.Invoke(this, new LayoutManagerEventArgs(vertical, horizontal));
        }

        // A size not reported yet (0) counts as no reduction.
        private static ResponsiveModeEnum Status(double size, double[] steps)
        {
            if (size <= 0) return ResponsiveModeEnum.None;
            var i = Array.FindIndex(steps, s => size < s);
            return i < 0 ? ResponsiveModeEnum.None : (ResponsiveModeEnum)i;
        }
    }
}
