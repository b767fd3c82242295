using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace brameRen.Client.Shared.Controls
{
    /// <summary>
    /// Draws progress as a ring over the adorned element: an arc from the top, clockwise, or a
    /// spinning quarter arc while indeterminate.
    /// </summary>
    public class EllipseProgressAdorner : ProgressAdorner
    {
        private readonly RotateTransform _spin = new RotateTransform();

        public EllipseProgressAdorner(UIElement adornedElement) : base(adornedElement)
        {
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == IsIndeterminateProperty)
            {
                _spin.BeginAnimation(RotateTransform.AngleProperty, IsIndeterminate
                    ? new DoubleAnimation(0, 360, new Duration(TimeSpan.FromSeconds(1))) { RepeatBehavior = RepeatBehavior.Forever }
                    : null);
            }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            Size size = AdornedElement.RenderSize;
            var center = new Point(size.Width / 2, size.Height / 2);
            double radius = (Math.Min(size.Width, size.Height) - StrokeThickness) / 2;
            if (radius <= 0)
            {
                return;
            }

            drawingContext.DrawEllipse(null, new Pen(Background, StrokeThickness), center, radius, radius);
            double range = Maximum - Minimum;
            double fraction = IsIndeterminate ? 0.25 : range > 0 ? Math.Max(0, Math.Min(1, (Value - Minimum) / range)) : 0;
            var pen = new Pen(Foreground, StrokeThickness);
            if (fraction >= 1)
            {
                drawingContext.DrawEllipse(null, pen, center, radius, radius);
                return;
            }
            if (fraction <= 0)
            {
                return;
            }

            double angle = fraction * 2 * Math.PI;
            var geometry = new StreamGeometry();
            using (StreamGeometryContext context = geometry.Open())
            {
                context.BeginFigure(new Point(center.X, center.Y - radius), false, false);
                context.ArcTo(new Point(center.X + radius * Math.Sin(angle), center.Y - radius * Math.Cos(angle)),
                    new Size(radius, radius), 0, fraction > 0.5, SweepDirection.Clockwise, true, false);
            }
            _spin.CenterX = center.X;
            _spin.CenterY = center.Y;
            drawingContext.PushTransform(_spin);
            drawingContext.DrawGeometry(null, pen, geometry);
            drawingContext.Pop();
        }
    }
}
