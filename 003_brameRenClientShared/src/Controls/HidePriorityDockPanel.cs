/*
 * A dock panel that collapses children, in priority order, until their combined length along one
 * axis fits the available space. Each measure pass first makes every child visible and sums each
 * child's minimum length, or its desired length when the minimum is zero. It then hides children
 * one at a time, subtracting each one's length, until the sum fits or nothing is left to hide.
 * After that the normal DockPanel measure lays out whatever is still visible.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace brameRen.Client.Shared.Controls
{
    public class HidePriorityDockPanel : DockPanel
    {
        /// <summary>
        /// The owner type is registered as this class.
        /// </summary>
        public static readonly DependencyProperty HideOrientationProperty = DependencyProperty.Register(
            "HideOrientation",
            typeof (Orientation),
            typeof (HidePriorityDockPanel),
            new FrameworkPropertyMetadata(Orientation.Vertical, FrameworkPropertyMetadataOptions.AffectsMeasure));
        /// <summary>
        /// Selects the axis that is checked for overflow. Vertical compares heights and Horizontal
        /// compares widths.
        /// </summary>
        public Orientation HideOrientation
        {
            get { return (Orientation) GetValue(HideOrientationProperty); }
            set { SetValue(HideOrientationProperty, value); }
        }

        /// <summary>
        /// A child with a higher value is hidden earlier. A negative value means the child is never
        /// hidden, although it still counts toward the total length.
        /// </summary>
        public static readonly DependencyProperty HidePriorityProperty = DependencyProperty.RegisterAttached(
            "HidePriority",
            typeof (int),
            typeof (HidePriorityDockPanel),
            new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.AffectsParentMeasure));

        public static int GetHidePriority(DependencyObject obj)
        {
            return (int)obj.GetValue(HidePriorityProperty);
        }

        public static void SetHidePriority(DependencyObject obj, int value)
        {
            obj.SetValue(HidePriorityProperty, value);
        }

        protected override Size MeasureOverride(Size constraint)
        {
            var isVertical = HideOrientation == Orientation.Vertical;
            var expectedLength = isVertical ? constraint.Height : constraint.Width;
            // The candidates for hiding, highest priority first. The sort is stable, so children
            // with equal priority keep their order in the panel.
            var elements = InternalChildren.OfType<FrameworkElement>().Where(element => GetHidePriority(element) >= 0)
                .OrderByDescending(GetHidePriority).ToList();

            // The checked axis is left unbounded so the desired size reports the child's natural
            // length rather than a clipped one.
            var infiniteSize = new Size(isVertical ? constraint.Width : double.PositiveInfinity, isVertical ? double.PositiveInfinity : constraint.Height);

            var actualLength = InternalChildren.OfType<FrameworkElement>().Aggregate((double)0, (d, element) =>
            {
                // Visibility is reset on every pass, so a child hidden earlier comes back once
                // there is room again.
                element.Visibility = Visibility.Visible;
                var length = isVertical ? element.MinHeight : element.MinWidth;
                if (Math.Abs(length) < double.Epsilon)
                {
                    element.Measure(infiniteSize);
                    length = isVertical ? element.DesiredSize.Height : element.DesiredSize.Width;
                }

                return d + length;
            });

            // Example along a height of 100: A has MinHeight 40 and priority 2, B has 60 and
            // priority 1, C has 30 and priority -1. The total is 130, so A is hidden first,
            // leaving 90, and the loop stops. If the constraint is infinite, nothing is hidden.
            while (expectedLength < actualLength)
            {
                // Among the visible candidates, a disabled child is hidden before any enabled one,
                // whatever its priority.
                var elementToRemove = elements.Where(element => !element.IsEnabled).FirstOrDefault(element => element.Visibility == Visibility.Visible) ??
                    elements.FirstOrDefault(element => element.Visibility == Visibility.Visible);
                if (elementToRemove == null)
                {
                    // Only children with a negative priority remain visible, so the panel may
                    // still overflow.
                    break;
                }

                var length = isVertical ? elementToRemove.MinHeight : elementToRemove.MinWidth;
                if (Math.Abs(length) < double.Epsilon)
                {
                    length = isVertical ? elementToRemove.DesiredSize.Height : elementToRemove.DesiredSize.Width;
                }

                actualLength -= length;
                // Collapsed rather than Hidden, so the DockPanel base measure frees the
                // element's slot.
                elementToRemove.Visibility = Visibility.Collapsed;
            }

            return base.MeasureOverride(constraint);
        }
    }
}
