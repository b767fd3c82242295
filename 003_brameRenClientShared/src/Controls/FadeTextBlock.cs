/*
 * A text block that fades its text out to the right beyond a chosen width. It does this with a
 * horizontal opacity mask that is opaque on the left and transparent on the right. The mask is
 * built once in each constructor from two gradient stops owned by the instance. Setting
 * VisibleWidth only moves those stops' offsets, and the mask follows because it holds the same
 * stop objects.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace brameRen.Client.Shared.Controls
{
    public class FadeTextBlock : TextBlock 
    {
        /// <summary>
        /// The width, in the same units as ActualWidth, up to which the text stays visible. Every
        /// change re-places both gradient stops from the current ActualWidth and Margin.
        /// </summary>
        public static readonly DependencyProperty VisibleWidthProperty = DependencyProperty.Register(
            "VisibleWidth",
            typeof (double),
            typeof (FadeTextBlock),
            new PropertyMetadata(0.0, OnVisibleWidthChanged));

        public double VisibleWidth
        {
            get { return (double) GetValue(VisibleWidthProperty); }
            set { SetValue(VisibleWidthProperty, value); }
        }

        /// <summary>
        /// Both stops start at offset 1, so the mask is fully opaque until VisibleWidth is first
        /// set.
        /// </summary>
        private readonly GradientStop _zeroTransparancyPoint = new GradientStop
            {
                Color = Colors.Black, Offset = 1
            };
        private readonly GradientStop _fullTransparancyPoint = new GradientStop
            {
                Color = Colors.Transparent,
                Offset = 1
            };

        private static void OnVisibleWidthChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            var obj = dependencyObject as FadeTextBlock;
            if (obj == null) return;
            double totalWidth = obj.ActualWidth;
            var newValue = (double)args.NewValue;

            // The visible width less the horizontal margins, as a fraction of ActualWidth, capped
            // at 1. For example, ActualWidth 200, VisibleWidth 110 and margins of 5 give 0.5. The
            // opaque stop then goes to 0.45 and the transparent stop to 0.5, so the fade covers
            // the last 5% before the cut. Near 1 both stops sit together and nothing fades.
            var actualOffset = (newValue - obj.Margin.Left - obj.Margin.Right)/totalWidth;
            if (actualOffset > 1) actualOffset = 1;

            // Add this code to have an effect on the last word 
            obj._zeroTransparancyPoint.Offset = (Math.Abs(actualOffset - 1) > 0.01) ? 0.9 * actualOffset : actualOffset;
            obj._fullTransparancyPoint.Offset = actualOffset;
        }

        static FadeTextBlock()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof (FadeTextBlock), new FrameworkPropertyMetadata(typeof (FadeTextBlock)));
        }
     
        public FadeTextBlock() : base()
        {
            OpacityMask = CreateOpacityMask(_zeroTransparancyPoint, _fullTransparancyPoint);
        }

        public FadeTextBlock(Inline inline) : base(inline)
        {
            OpacityMask = CreateOpacityMask(_zeroTransparancyPoint, _fullTransparancyPoint);
        }

        /// <summary>
        /// The stops are added as the same instances the caller passes in, so later offset changes
        /// reshape this brush.
        /// </summary>
        private static LinearGradientBrush CreateOpacityMask(GradientStop zeroTransparancyPoint, GradientStop fullTransparancyPoint)
        {
            return new LinearGradientBrush
            {
                StartPoint = new Point(0, 0),
                EndPoint = new Point(1, 0),
                GradientStops =
                {
                    zeroTransparancyPoint,
                    fullTransparancyPoint
                }
            };
        }
    }
}
