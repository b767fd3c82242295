/*
 * A templated control for a zoomed image that exposes a navigation rectangle for the template to
 * draw over a source image. Setting CurentZoomingPositionRectangle scales the rectangle by a
 * factor taken from the control's current ActualWidth. The result is stored as four integer
 * properties the template can bind to. DesiredZoomRatio only switches NavigationVisibility, so the
 * rectangle shows only while a ratio is set.
 */
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace brameRen.Client.Shared.Controls
{
    public class ImageNavigator : Control
    {
        /// <summary>
        /// This factor is multiplied by ActualWidth/200 to give the scale from rectangle
        /// coordinates to navigator coordinates.
        /// </summary>
        private const double CURRENT_RETIO_COEFF = 0.0195;
        public static readonly DependencyProperty SourceImageProperty = DependencyProperty.Register(
            "SourceImage",
            typeof (ImageSource),
            typeof (ImageNavigator),
            new PropertyMetadata(null));

        /// <summary>
        /// A System.Drawing.Rectangle, so X, Y, Width and Height are all integers. Its change
        /// callback is the only place the four navigation properties are calculated.
        /// </summary>
        public static readonly DependencyProperty CurentZoomingPositionRectangleProperty = DependencyProperty.Register(
            "CurentZoomingPositionRectangle",
            typeof (Rectangle),
            typeof (ImageNavigator),
            new UIPropertyMetadata((s, e) =>
            {
                var navigator = s as ImageNavigator;
                var rect = (Rectangle)e.NewValue;
                // ActualWidth is read at the moment the rectangle changes. Resizing the control
                // alone does not recompute the position. Example: with an ActualWidth of 400 the
                // ratio is 2 × 0.0195 = 0.039, so a rectangle X of 1000 becomes PositionX 39.
                var ratio = navigator.ActualWidth / 200 * CURRENT_RETIO_COEFF;
                // The int casts truncate toward zero, so small rectangles can scale to a width or
                // height of 0.
                navigator.PositionX = (int)(rect.X * ratio);
                navigator.PositionY = (int)(rect.Y * ratio);
                navigator.NavigationHeight = (int)(rect.Height * ratio);
                navigator.NavigationWidth = (int)(rect.Width * ratio);
            }));

        /// <summary>
        /// A nullable ratio whose numeric value is not used here. Only null versus non-null
        /// matters, through OnDesiredZoomRatioChanged.
        /// </summary>
        public static readonly DependencyProperty DesiredZoomRatioProperty = DependencyProperty.Register(
            "DesiredZoomRatio",
            typeof(double?),
            typeof(ImageNavigator),
            new UIPropertyMetadata(null, (o, args) => ((ImageNavigator)o).OnDesiredZoomRatioChanged(args.OldValue as double?, args.NewValue as double?)));

        /// <summary>
        /// PositionX, PositionY, NavigationWidth and NavigationHeight are outputs of the rectangle
        /// callback. They hold the scaled, truncated rectangle for the template.
        /// </summary>
        public static readonly DependencyProperty PositionXProperty = DependencyProperty.Register(
            "PositionX",
            typeof(int),
            typeof(ImageNavigator),
            new UIPropertyMetadata(0));

        public static readonly DependencyProperty PositionYProperty = DependencyProperty.Register(
            "PositionY",
            typeof(int),
            typeof(ImageNavigator),
            new UIPropertyMetadata(0));

        public static readonly DependencyProperty NavigationWidthProperty = DependencyProperty.Register(
            "NavigationWidth",
            typeof(int),
            typeof(ImageNavigator),
            new PropertyMetadata(0));

        public static readonly DependencyProperty NavigationHeightProperty = DependencyProperty.Register(
            "NavigationHeight",
            typeof(int),
            typeof(ImageNavigator),
            new PropertyMetadata(0));

        /// <summary>
        /// Starts as Collapsed, so the navigation rectangle stays hidden until a non-null
        /// DesiredZoomRatio arrives.
        /// </summary>
        public static readonly DependencyProperty NavigationVisibilityProperty = DependencyProperty.Register(
            "NavigationVisibility",
            typeof(Visibility),
            typeof(ImageNavigator),
            new PropertyMetadata(Visibility.Collapsed));
            
        /// <summary>
        /// The control gets its look from a default style keyed to this type.
        /// </summary>
        static ImageNavigator()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ImageNavigator), new FrameworkPropertyMetadata(typeof(ImageNavigator))); 
        }

        public ImageSource SourceImage
        {
            get { return (ImageSource)GetValue(SourceImageProperty); }
            set { SetValue(SourceImageProperty, value); }
        }

        public Rectangle CurentZoomingPositionRectangle
        {
            get { return (Rectangle)GetValue(CurentZoomingPositionRectangleProperty); }
            set { SetValue(CurentZoomingPositionRectangleProperty, value); }
        }

        public double? DesiredZoomRatio
        {
            get { return (double?)GetValue(DesiredZoomRatioProperty); }
            set { SetValue(DesiredZoomRatioProperty, value); }
        }

        /// <summary>
        /// A null ratio collapses the navigation rectangle and any other value shows it. The old
        /// value is not used.
        /// </summary>
        protected void OnDesiredZoomRatioChanged(double? oldValue, double? currentValue)
        {
            NavigationVisibility = currentValue == null ? Visibility.Collapsed : Visibility.Visible;
        }

        public int PositionX
        {
            get { return (int)GetValue(PositionXProperty); }
            set { SetValue(PositionXProperty, value); }
        }

        public int PositionY
        {
            get { return (int)GetValue(PositionYProperty); }
            set { SetValue(PositionYProperty, value); }
        }

        public int NavigationWidth
        {
            get { return (int)GetValue(NavigationWidthProperty); }
            set { SetValue(NavigationWidthProperty, value); }
        }

        public int NavigationHeight
        {
            get { return (int)GetValue(NavigationHeightProperty); }
            set { SetValue(NavigationHeightProperty, value); }
        }

        public Visibility NavigationVisibility
        {
            get { return (Visibility)GetValue(NavigationVisibilityProperty); }
            set { SetValue(NavigationVisibilityProperty, value); }
        }
    }
}
