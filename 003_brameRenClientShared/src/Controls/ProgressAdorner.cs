using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace brameRen.Client.Shared.Controls
{
    /// <summary>
    /// Adorner that shows progress; subclasses draw it.
    /// </summary>
    public abstract class ProgressAdorner : Adorner
    {
        public static readonly DependencyProperty IsIndeterminateProperty = Register(nameof(IsIndeterminate), typeof(bool), false);
        public static readonly DependencyProperty ValueProperty = Register(nameof(Value), typeof(double), 0.0);
        public static readonly DependencyProperty MinimumProperty = Register(nameof(Minimum), typeof(double), 0.0);
        public static readonly DependencyProperty MaximumProperty = Register(nameof(Maximum), typeof(double), 100.0);
        public static readonly DependencyProperty StrokeThicknessProperty = Register(nameof(StrokeThickness), typeof(double), 4.0);
        public static readonly DependencyProperty ForegroundProperty = Register(nameof(Foreground), typeof(Brush), Brushes.DodgerBlue);
        public static readonly DependencyProperty BackgroundProperty = Register(nameof(Background), typeof(Brush), Brushes.LightGray);

        private static DependencyProperty Register(string name, System.Type type, object defaultValue) =>
            DependencyProperty.Register(name, type, typeof(ProgressAdorner),
                new FrameworkPropertyMetadata(defaultValue, FrameworkPropertyMetadataOptions.AffectsRender));

        protected ProgressAdorner(UIElement adornedElement) : base(adornedElement)
        {
            IsHitTestVisible = false;
        }

        public bool IsIndeterminate { get => (bool)GetValue(IsIndeterminateProperty); set => SetValue(IsIndeterminateProperty, value); }
        public double Value { get => (double)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
        public double Minimum { get => (double)GetValue(MinimumProperty); set => SetValue(MinimumProperty, value); }
        public double Maximum { get => (double)GetValue(MaximumProperty); set => SetValue(MaximumProperty, value); }
        public double StrokeThickness { get => (double)GetValue(StrokeThicknessProperty); set => SetValue(StrokeThicknessProperty, value); }
        public Brush Foreground { get => (Brush)GetValue(ForegroundProperty); set => SetValue(ForegroundProperty, value); }
        public Brush Background { get => (Brush)GetValue(BackgroundProperty); set => SetValue(BackgroundProperty, value); }
    }
}
