/*
 * A WPF control that shows an image inside a template part named PART_Feeler, either scaled to fit
 * that part or at a 100 percent ratio, and lets the user pan it, tap it, double-tap it or pick a
 * white-balance measurement point. CreateZoomAnimation turns the desired ratio and centre into a
 * final ratio and offsets. These are applied on a later dispatcher turn, and then ActualZoomRatio,
 * the canvas size, PositionX and PositionY follow from them. Mouse and touch handlers are attached
 * to the feeler only while the control is enabled and is interactive or measuring, and all of them
 * feed StartInputEvent, ContinueInputEvent and CompleteInputEvent. Requests go outward through the
 * CurentZoomingParams property and the Tap, ResetZoomedImage and RequestWhiteBalance events, and a
 * ZoomedImage supplied back sets IsZoomedImageVisible.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Point = System.Windows.Point;
using Size = System.Drawing.Size;

namespace brameRen.Client.Shared.Controls.Zoomer
{
    /// <summary>
    /// Templates must provide an element named PART_Feeler; without it no input handlers are
    /// attached, and the geometry methods return early or fall back to a ratio of 0.
    /// </summary>
    [TemplatePart(Name = "PART_Feeler", Type = typeof(FrameworkElement))]
    public class Zoomer : Control
    {
        /// <summary>
        /// Used twice: as the window in which a second tap counts as a double click, and as the
        /// delay before a lone tap is acted on, so a single tap takes effect about 400 ms after
        /// release.
        /// </summary>
        private readonly int ZOOMER_DOUBLE_CLICK_TIMESPAN = 400; // In milliseconds
        /// <summary>
        /// An image width or height below this is treated as zero when the fit ratio is computed,
        /// which then returns 0 instead of dividing by zero.
        /// </summary>
        private const double Epsilon = 0.01;

        /// <summary>
        /// The template part found in OnApplyTemplate. Its ActualWidth and ActualHeight define the
        /// viewport for every position, ratio and rectangle calculation, and its mouse and
        /// manipulation events are the input source.
        /// </summary>
        private FrameworkElement _feeler;
        /// <summary>
        /// Set on left button down and cleared on release; mouse moves are ignored unless it is
        /// set, so hovering never pans.
        /// </summary>
        private bool _isMouseDown;
        /// <summary>
        /// Where the current press or touch began; CompleteInputEvent compares the release point
        /// with it to tell a drag from a tap.
        /// </summary>
        private Point _startInputEventPoint;
        /// <summary>
        /// Previous pointer position during a pan; each move shifts the image by the difference
        /// from it, and touch deltas are added to it to rebuild an absolute point.
        /// </summary>
        private Point _lastMovePoint;

        /// <summary>
        /// Guards ConnectToEvents and DisconnectFromEvents so handlers are never added twice or
        /// removed when they are not attached.
        /// </summary>
        private bool _areEventsConnected;

        /// <summary>
        /// Time of the tap that may start a double click; its default of DateTime.MinValue makes
        /// the first tap count as a single tap.
        /// </summary>
        private DateTime _firstClickTimestamp;

        /// <summary>
        /// Cancels the delayed single-tap action when a second tap arrives in time; it is null when
        /// no single tap is pending.
        /// </summary>
        private CancellationTokenSource _singleClickCancelation;

        public static readonly DependencyProperty ToggleAreaVisibilityProperty =
            DependencyProperty.Register("ToggleAreaVisibility", typeof (Visibility), typeof (Zoomer),
                new UIPropertyMetadata(Visibility.Collapsed));

        /// <summary>
        /// Null means the whole image is fitted to the feeler; any other value is a percentage, and
        /// the input code treats exactly 100 as the zoomed state. Each change repositions the
        /// image.
        /// </summary>
        public static readonly DependencyProperty DesiredZoomRatioProperty =
            DependencyProperty.Register("DesiredZoomRatio", typeof(double?), typeof(Zoomer),
                new UIPropertyMetadata(null, (o, args) => 
                    ((Zoomer)o).OnDesiredZoomRatioChanged(args.OldValue as double?, args.NewValue as double?)));

        /// <summary>
        /// The ratio currently applied, in percent, coerced into 0..100 by CoerceValueCallback;
        /// each change recomputes CanvasWidth and CanvasHeight.
        /// </summary>
        public static readonly DependencyProperty ActualZoomRatioProperty =
            DependencyProperty.Register("ActualZoomRatio", typeof(double), typeof(Zoomer),
                new UIPropertyMetadata(100.0, (o, args) =>
                    ((Zoomer)o).OnActualZoomRatioChanged((double) args.OldValue, (double) args.NewValue),
                    CoerceValueCallback));

        /// <summary>
        /// Clamps the requested ratio; for example, 150 becomes 100 and -5 becomes 0, so the image
        /// is never scaled beyond its pixel size.
        /// </summary>
        private static object CoerceValueCallback(DependencyObject dependencyObject, object baseValue)
        {
            return Math.Max(0, Math.Min(100, (double) baseValue));
        }

        /// <summary>
        /// Pixel size of the full image as a System.Drawing.Size with integer sides; the default
        /// Size.Empty (0 by 0) makes the fit ratio 0.
        /// </summary>
        public static readonly DependencyProperty ImageDimensionsProperty =
           DependencyProperty.Register("ImageDimensions", typeof(Size), typeof(Zoomer),
               new FrameworkPropertyMetadata(Size.Empty, (o, args) =>
                   ((Zoomer)o).OnImageSizeChanged((Size)args.OldValue, (Size)args.NewValue)))
               ;

        /// <summary>
        /// The image width scaled by ActualZoomRatio; whenever it changes, the image is re-centred
        /// horizontally in the feeler, which overwrites PositionX.
        /// </summary>
        protected static readonly DependencyPropertyKey CanvasWidthPropertyKey =
            DependencyProperty.RegisterReadOnly("CanvasWidth", typeof(double), typeof(Zoomer),
                new UIPropertyMetadata(0.0, (s, e) => ((Zoomer)s).ShiftPictureToTheCenter(Orientation.Horizontal)));

        public static readonly DependencyProperty CanvasWidthProperty = CanvasWidthPropertyKey.DependencyProperty;

        /// <summary>
        /// The image height scaled by ActualZoomRatio; whenever it changes, the image is re-centred
        /// vertically in the feeler, which overwrites PositionY.
        /// </summary>
        protected static readonly DependencyPropertyKey CanvasHeightPropertyKey =
            DependencyProperty.RegisterReadOnly("CanvasHeight", typeof(double), typeof(Zoomer),
                new UIPropertyMetadata(0.0, (s, e) => ((Zoomer) s).ShiftPictureToTheCenter(Orientation.Vertical)));

        public static readonly DependencyProperty CanvasHeightProperty = CanvasHeightPropertyKey.DependencyProperty;

        /// <summary>
        /// The point of the image to keep at the feeler centre, as fractions of the image width and
        /// height, so (0.5, 0.5) is the image centre.
        /// </summary>
        public static readonly DependencyProperty DesiredCenterProperty =
            DependencyProperty.Register("DesiredCenter", typeof(Point), typeof(Zoomer),
               new UIPropertyMetadata(new Point(0.5, 0.5)))
               ;

        /// <summary>
        /// Offset, in feeler coordinates, of the scaled image's top-left corner; it is negative
        /// when the scaled image is larger than the feeler.
        /// </summary>
        public static readonly DependencyProperty PositionXProperty =
            DependencyProperty.Register("PositionX", typeof(int), typeof(Zoomer), new UIPropertyMetadata(0));

        public static readonly DependencyProperty PositionYProperty =
            DependencyProperty.Register("PositionY", typeof(int), typeof(Zoomer), new UIPropertyMetadata(0));

        public static readonly DependencyProperty SizeChangeDurationProperty =
            DependencyProperty.Register("SizeChangeDuration", typeof(Duration), typeof(Zoomer),
                new UIPropertyMetadata(new Duration()));

        public static readonly DependencyProperty MovementDurationProperty =
            DependencyProperty.Register("MovementDuration", typeof(Duration), typeof(Zoomer),
                new UIPropertyMetadata(new Duration()));

        public static readonly DependencyProperty ThumbnailImageProperty =
            DependencyProperty.Register("ThumbnailImage", typeof(ImageSource), typeof(Zoomer), new UIPropertyMetadata(null))
                ;

        /// <summary>
        /// Turning this off resets the zoom. This property and IsCurrentlyMeasuringWhiteBalance
        /// together decide whether the input handlers are attached.
        /// </summary>
        public static readonly DependencyProperty IsInteractiveProperty =
            DependencyProperty.Register("IsInteractive", typeof(bool), typeof(Zoomer), new UIPropertyMetadata(false,
                (o, args) => ((Zoomer)o).OnIsInteractivePropertyChanged(o, args)));

        /// <summary>
        /// While this is true, a tap raises RequestWhiteBalance instead of zooming or raising Tap,
        /// even when IsInteractive is also true.
        /// </summary>
        public static readonly DependencyProperty IsCurrentlyMeasuringWhiteBalanceProperty =
            DependencyProperty.Register("IsCurrentlyMeasuringWhiteBalance", typeof(bool), typeof(Zoomer),
                new UIPropertyMetadata(false, (o, args) => ((Zoomer)o).DecideIfShouldConnectToOrDisconnectFromEvents()));

        /// <summary>
        /// Replacing an existing FullImage resets the zoom; the first assignment, made while the
        /// old value is null, does not.
        /// </summary>
        public static readonly DependencyProperty FullImageProperty =
            DependencyProperty.Register("FullImage", typeof(object), typeof(Zoomer),
                new UIPropertyMetadata(OnFullImageChanged));

        /// <summary>
        /// Supplied from outside in answer to CurentZoomingParams; its change callback updates
        /// IsZoomedImageVisible.
        /// </summary>
        public static readonly DependencyProperty ZoomedImageProperty =
            DependencyProperty.Register("ZoomedImage", typeof(ImageSource), typeof(Zoomer),
                new UIPropertyMetadata(ZoomedImageChanged))
                ;

        /// <summary>
        /// Set false whenever a press begins or the view is repositioned, and set to the zoomed
        /// state only when a new non-null ZoomedImage arrives.
        /// </summary>
        private static readonly DependencyPropertyKey IsZoomedImageVisiblePropertyKey =
            DependencyProperty.RegisterReadOnly("IsZoomedImageVisible", typeof(bool), typeof(Zoomer),
                new UIPropertyMetadata(false));
        public static readonly DependencyProperty IsZoomedImageVisibleProperty = IsZoomedImageVisiblePropertyKey.DependencyProperty;

        /// <summary>
        /// Set true by a double click that zooms in, and set false by ResetZoom.
        /// </summary>
        public static readonly DependencyProperty IsInZoomProperty =
            DependencyProperty.Register("IsInZoom", typeof(bool), typeof(Zoomer),
                new PropertyMetadata(false))
                ;

        /// <summary>
        /// The last source rectangle, in full-image pixels, computed by
        /// CalculateAndSetZoomedRectangle.
        /// </summary>
        public static readonly DependencyProperty CurentZoomingPositionRectangleProperty =
            DependencyProperty.Register("CurentZoomingPositionRectangle", typeof(Rectangle), typeof(Zoomer),
                new UIPropertyMetadata(null))
                ;

        /// <summary>
        /// The current request for a zoomed image: a source rectangle in the full image and a
        /// destination the size of the feeler. A new value is set for each request.
        /// </summary>
        public static readonly DependencyProperty CurentZoomingParamsProperty =
            DependencyProperty.Register("CurentZoomingParams", typeof(RequestZoomedImageArgs), typeof(Zoomer),
                new UIPropertyMetadata(null))
                ;

        /// <summary>
        /// The running storyboard, if any; assigning through ZoomStoryboard stops the old one
        /// before the new one starts.
        /// </summary>
        private Storyboard _zoomStoryboard;
        /// <summary>
        /// The target ratio and offsets, computed by CreateZoomAnimation and applied together by
        /// ZoomStoryboardOnCompleted.
        /// </summary>
        private double _finalRatio;
        private int _finalPositionX;
        private int _finalPositionY;

        static Zoomer()
        {
            // Makes the control look up its default style by its own type, so its template comes
            // from that style unless another one is set.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Zoomer), new FrameworkPropertyMetadata(typeof(Zoomer)));
        }

        public Zoomer()
        {
            // Enabling or disabling the control attaches or detaches the feeler input handlers.
            IsEnabledChanged += OnIsEnabledChanged;
        }

        public Visibility ToggleAreaVisibility
        {
            get { return (Visibility)GetValue(ToggleAreaVisibilityProperty); }
            set { SetValue(ToggleAreaVisibilityProperty, value); }
        }

        public double? DesiredZoomRatio
        {
            get { return (double?)GetValue(DesiredZoomRatioProperty); }
            set { SetValue(DesiredZoomRatioProperty, value); }
        }

        public double ActualZoomRatio
        {
            get { return (double)GetValue(ActualZoomRatioProperty); }
            set { SetValue(ActualZoomRatioProperty, value); }
        }

        public Size ImageDimensions
        {
            get { return (Size)GetValue(ImageDimensionsProperty); }
            set { SetValue(ImageDimensionsProperty, value); }
        }

        public double CanvasWidth
        {
            get { return (double)GetValue(CanvasWidthProperty); }
            protected set { SetValue(CanvasWidthPropertyKey, value); }
        }

        public double CanvasHeight
        {
            get { return (double)GetValue(CanvasHeightProperty); }
            protected set { SetValue(CanvasHeightPropertyKey, value); }
        }

        public Point DesiredCenter
        {
            get { return (Point)GetValue(DesiredCenterProperty); }
            set { SetValue(DesiredCenterProperty, value); }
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

        public Duration SizeChangeDuration
        {
            get { return (Duration)GetValue(SizeChangeDurationProperty); }
            set { SetValue(SizeChangeDurationProperty, value); }
        }

        public Duration MovementDuration
        {
            get { return (Duration)GetValue(MovementDurationProperty); }
            set { SetValue(MovementDurationProperty, value); }
        }

        public ImageSource ThumbnailImage
        {
            get { return (ImageSource)GetValue(ThumbnailImageProperty); }
            set { SetValue(ThumbnailImageProperty, value); }
        }

        public bool IsInteractive
        {
            get { return (bool)GetValue(IsInteractiveProperty); }
            set { SetValue(IsInteractiveProperty, value); }
        }

        public bool IsCurrentlyMeasuringWhiteBalance
        {
            get { return (bool)GetValue(IsCurrentlyMeasuringWhiteBalanceProperty); }
            set { SetValue(IsCurrentlyMeasuringWhiteBalanceProperty, value); }
        }

        public object FullImage
        {
            get { return GetValue(FullImageProperty); }
            set
            {
                SetValue(FullImageProperty, value);
            }
        }

        private static void OnFullImageChanged(DependencyObject depObject, DependencyPropertyChangedEventArgs args)
        {
            if (args.OldValue != null)
            {
                   ((Zoomer)depObject).ResetZoom();
            }
        }

        public ImageSource ZoomedImage
        {
            get
            {
                return (ImageSource) GetValue(ZoomedImageProperty);
            }
            set
            {
                SetValue(ZoomedImageProperty, value);
            }
        }

        private static void ZoomedImageChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            var newValue = (ImageSource) args.NewValue;
            var zoomer = (Zoomer) dependencyObject;

            // A null image leaves the visibility unchanged; a non-null one becomes visible only if
            // the desired ratio is exactly 100.
            if (newValue != null && zoomer != null)
            {
                zoomer.IsZoomedImageVisible = zoomer.IsZoomed;
            }
        }

        public bool IsZoomedImageVisible
        {
            get
            {
                return (bool)GetValue(IsZoomedImageVisibleProperty);
            }
            private set
            {
                SetValue(IsZoomedImageVisiblePropertyKey, value);
            }
        }

        public bool IsInZoom
        {
            get
            {
                return (bool)GetValue(IsInZoomProperty);
            }
            set
            {
                SetValue(IsInZoomProperty, value);
            }
        }

        public Rectangle CurentZoomingPositionRectangle
        {
            get
            {
                return (Rectangle)GetValue(CurentZoomingPositionRectangleProperty);
            }
            set
            {
                SetValue(CurentZoomingPositionRectangleProperty, value);
            }
        }

        public RequestZoomedImageArgs CurentZoomingParams
        {
            get
            {
                return (RequestZoomedImageArgs)GetValue(CurentZoomingParamsProperty);
            }
            set
            {
                SetValue(CurentZoomingParamsProperty, value);
            }
        }

        private Storyboard ZoomStoryboard
        {
            get
            {
                return _zoomStoryboard;
            }
            set
            {
                if (_zoomStoryboard == value)
                {
                    return;
                }

                if (_zoomStoryboard != null)
                {
                    _zoomStoryboard.Stop(this);
                }

                _zoomStoryboard = value;

                if (_zoomStoryboard != null)
                {
                    // SnapshotAndReplace takes over from the current animated values, and the true
                    // argument makes the storyboard controllable, so Stop(this) can end it later.
                    _zoomStoryboard.Begin(this, HandoffBehavior.SnapshotAndReplace, true);
                }
            }
        }

        /// <summary>
        /// Returns to the fit view centred on the image. When the ratio was set, clearing it
        /// re-enters this method through OnDesiredZoomRatioChanged; the nested call finds the ratio
        /// already null, so no further change callback fires and the recursion stops after one
        /// level.
        /// </summary>
        protected void ResetZoom()
        {
            DesiredCenter = new Point(0.5, 0.5);
            DesiredZoomRatio = null;
            RaiseResetZoomedImageEvent();
            IsInZoom = false;
        }

        protected void OnDesiredZoomRatioChanged(double? oldValue, double? currentValue)
        {
            // A null ratio means the fit view, so the centre and zoom flags are reset first. The
            // old zoomed image is hidden in either case until a new one arrives.
            if (currentValue == null)
            {
                ResetZoom();
            }

            IsZoomedImageVisible = false;
            DoRepositioning(currentValue, true);
        }

        private void DoRepositioning(bool useDurations)
        {
            DoRepositioning(DesiredZoomRatio, useDurations);
        }

        /// <summary>
        /// Converts the normalized centre to image pixels, truncating; for example, centre (0.5,
        /// 0.5) on a 4000 by 3000 image gives (2000, 1500).
        /// </summary>
        private void DoRepositioning(double? zoom, bool isUsingDurations)
        {
            DoRepositioning(zoom, (int)(DesiredCenter.X * ImageDimensions.Width), (int)(DesiredCenter.Y * ImageDimensions.Height), isUsingDurations);
        }

        private void DoRepositioning(double? zoom, int centerX, int centerY, bool isUsingDurations)
        {
            CreateZoomAnimation(zoom, centerX, centerY, false);
        }

        protected void OnActualZoomRatioChanged(double oldValue, double currentValue)
        {
            CalculateCanvasSize(currentValue);
        }

        /// <summary>
        /// The canvas size is the image size times the ratio; for example, 4000 by 3000 at 20
        /// percent gives 800 by 600. The height is set first, so its re-centring callback runs
        /// before the width's.
        /// </summary>
        private void CalculateCanvasSize(double? actualZoomRatio)
        {
            if (actualZoomRatio == null)
            {
                return;
            }

            CanvasHeight = ImageDimensions.Height * actualZoomRatio.Value / 100;
            CanvasWidth = ImageDimensions.Width * actualZoomRatio.Value / 100;
        }

        private void ValidateActualZoom()
        {
            // A null desired ratio resolves to the ratio that fits the image in the feeler.
            ActualZoomRatio = DesiredZoomRatio == null ? GetRatioAccordingToFeeler() : DesiredZoomRatio.Value;
        }

        protected void OnImageSizeChanged(Size oldValue, Size currentValue)
        {
            ValidateActualZoom();
            // The explicit recalculation is needed because setting ActualZoomRatio to an unchanged
            // value fires no change callback, yet new dimensions still change the canvas size.
            CalculateCanvasSize(ActualZoomRatio);
        }

        private void CreateZoomAnimation(double? toZoom, int centerX, int centerY, bool isUsingDurations)
        {
            if (_feeler == null)
            {
                return;
            }

            // Clamps the centre, in image pixels, to the range from half the feeler to the image
            // size minus half the feeler; for example, 100 on a 4000-wide image with an 800-wide
            // feeler becomes 400.
            var halfFeelerWidth = (int)_feeler.ActualWidth / 2;
            centerX = Math.Min(Math.Max(halfFeelerWidth, centerX), ImageDimensions.Width - halfFeelerWidth);
            var halfFeelerHeight = (int) _feeler.ActualHeight / 2;
            centerY = Math.Min(Math.Max(halfFeelerHeight, centerY), ImageDimensions.Height - halfFeelerHeight);

            _finalRatio = toZoom == null ? GetRatioAccordingToFeeler() : toZoom.Value;
            // This offset places the scaled centre in the middle of the feeler; for example, with
            // an 800-wide feeler and centre 2000, ratio 100 gives 400 - 2000 = -1600, and fit
            // ratio 20 gives 400 - 400 = 0.
            _finalPositionX = (int)(_feeler.ActualWidth / 2 - centerX * _finalRatio / 100);
            _finalPositionY = (int)(_feeler.ActualHeight / 2 - centerY * _finalRatio / 100);
             // The final values are applied on a later dispatcher turn rather than at once, so
             // code that runs right after this still sees the old ActualZoomRatio and positions.
             Dispatcher.CurrentDispatcher.InvokeAsync(() => ZoomStoryboardOnCompleted(null, EventArgs.Empty));
        }

        /// <summary>
        /// PositionX and PositionY are set before ActualZoomRatio. If the new ratio changes the
        /// canvas size, the canvas callbacks then re-centre the image and replace these offsets.
        /// Clearing ZoomStoryboard stops any storyboard still attached.
        /// </summary>
        private void ZoomStoryboardOnCompleted(object sender, EventArgs eventArgs)
        {
            PositionX = _finalPositionX;

            PositionY = _finalPositionY;

            ActualZoomRatio = _finalRatio;

            ZoomStoryboard = null;
        }

        /// <summary>
        /// Centres the scaled canvas in the feeler along one axis; for example, a feeler of 800 and
        /// a canvas of 4000 give PositionX = (800 - 4000) / 2 = -1600, and a canvas smaller than
        /// the feeler gets a positive margin.
        /// </summary>
        private void ShiftPictureToTheCenter(Orientation orientation)
        {
            if (_feeler == null)
            {
                return;
            }

            var feelerWidth = _feeler.ActualWidth;
            var feelerHeight = _feeler.ActualHeight;
            if (orientation == Orientation.Horizontal)
            {
                PositionX = (int)((feelerWidth - CanvasWidth) / 2.0);
            }
            else
            {
                PositionY = (int)((feelerHeight - CanvasHeight) / 2.0);
            }
        }

        /// <summary>
        /// A bubbling event, raised after a lone tap once the double-click window has passed
        /// without a second tap.
        /// </summary>
        public event UpdatePlayModeVisibilityEventHandler Tap
        {
            add { AddHandler(TapEvent, value); }
            remove { RemoveHandler(TapEvent, value); }
        }

        public static readonly RoutedEvent TapEvent = EventManager.RegisterRoutedEvent(
            "Tap", RoutingStrategy.Bubble, typeof(UpdatePlayModeVisibilityEventHandler), typeof(Zoomer));

        private void RaiseTapEvent()
        {
            var newEventArgs = new UpdatePlayModeVisibilityEventArgs(TapEvent);
            RaiseTapEvent(newEventArgs);
        }

        private void RaiseTapEvent(UpdatePlayModeVisibilityEventArgs args)
        {
            RaiseEvent(args);
        }

        private void RequestZoomedImage(Rectangle sourceRect, Rectangle destinationRect)
        {
            // The request is published through the CurentZoomingParams property rather than
            // through a routed event.
            CurentZoomingParams = new RequestZoomedImageArgs(sourceRect, destinationRect);
        }

        public event ResetZoomedImageEventHandler ResetZoomedImage
        {
            add { AddHandler(ResetZoomedImageEvent, value); }
            remove { RemoveHandler(ResetZoomedImageEvent, value); }
        }

        /// <summary>
        /// Raised by each ResetZoom call.
        /// </summary>
        public static readonly RoutedEvent ResetZoomedImageEvent = EventManager.RegisterRoutedEvent(
            "ResetZoomedImage", RoutingStrategy.Bubble, typeof(ResetZoomedImageEventHandler), typeof(Zoomer));

        private void RaiseResetZoomedImageEvent()
        {
            var newEventArgs = new ResetZoomedImageEventArgs(ResetZoomedImageEvent);
            RaiseResetZoomedImageEvent(newEventArgs);
        }

        private void RaiseResetZoomedImageEvent(ResetZoomedImageEventArgs args)
        {
            RaiseEvent(args);
        }

        public event RequestWhiteBalanceEventHandler RequestWhiteBalance
        {
            add { AddHandler(RequestWhiteBalanceEvent, value); }
            remove { RemoveHandler(RequestWhiteBalanceEvent, value); }
        }

        public static readonly RoutedEvent RequestWhiteBalanceEvent = EventManager.RegisterRoutedEvent(
            "RequestWhiteBalance", RoutingStrategy.Bubble, typeof(RequestWhiteBalanceEventHandler), typeof(Zoomer));

        /// <summary>
        /// measurementPoint is in full-image pixel coordinates, as computed by MeasureWhiteBalance.
        /// </summary>
        private void RaiseRequestWhiteBalanceEvent( Point measurementPoint )
        {
            var newEventArgs = new RequestWhiteBalanceEventArgs(RequestWhiteBalanceEvent, measurementPoint );
            RaiseRequestWhiteBalanceEvent(newEventArgs);
        }

        private void RaiseRequestWhiteBalanceEvent(RoutedEventArgs args)
        {
            RaiseEvent(args);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Until this runs, _feeler is null, and positioning and zoom requests return early or
            // reset.
            _feeler = Template.FindName("PART_Feeler", this) as FrameworkElement;
            if (_feeler != null)
            {
                _feeler.SizeChanged += FeelerOnSizeChanged;
                _feeler.IsVisibleChanged += FeelerOnIsVisibleChanged;
            }

            DecideIfShouldConnectToOrDisconnectFromEvents();
        }

        /// <summary>
        /// Handlers are attached only when the control is enabled and is either interactive or
        /// measuring white balance; every other combination detaches them.
        /// </summary>
        private void DecideIfShouldConnectToOrDisconnectFromEvents()
        {
            if (IsInteractive || IsCurrentlyMeasuringWhiteBalance)
            {
                if (IsEnabled)
                {
                    ConnectToEvents();
                    return;
                }
            }

            DisconnectFromEvents();
        }

        private void ConnectToEvents()
        {
            if (_feeler == null || _areEventsConnected)
            {
                return;
            }

            _feeler.PreviewMouseLeftButtonDown += FeelerOnMouseLeftButtonDown;
            _feeler.PreviewMouseLeftButtonUp += FeelerOnMouseLeftButtonUp;
            _feeler.PreviewMouseMove += FeelerOnMouseMove;
            _feeler.ManipulationStarting += OnManipulationStarting;
            _feeler.ManipulationStarted += OnManipulationStarted;
            _feeler.ManipulationDelta += OnManipulationDelta;
            _feeler.ManipulationCompleted += OnManipulationCompleted;
            // IsManipulationEnabled must be true for the feeler to raise the Manipulation events
            // at all; it is switched off again on disconnect.
            _feeler.IsManipulationEnabled = true;
            _areEventsConnected = true;
        }

        private void DisconnectFromEvents()
        {
            if (_feeler == null || !_areEventsConnected)
            {
                return;
            }

            _feeler.PreviewMouseLeftButtonDown -= FeelerOnMouseLeftButtonDown;
            _feeler.PreviewMouseLeftButtonUp -= FeelerOnMouseLeftButtonUp;
            _feeler.PreviewMouseMove -= FeelerOnMouseMove;
            _feeler.ManipulationStarting -= OnManipulationStarting;
            _feeler.ManipulationStarted -= OnManipulationStarted;
            _feeler.ManipulationDelta -= OnManipulationDelta;
            _feeler.ManipulationCompleted -= OnManipulationCompleted;
            _feeler.IsManipulationEnabled = false;
            _areEventsConnected = false;
        }

        private void FeelerOnMouseLeftButtonDown(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            _isMouseDown = true;
            // In measuring-only mode the mouse is captured so that the release still reaches the
            // feeler, but no start point is recorded and the event is left unhandled; the
            // white-balance point comes from the release position alone.
            if (!IsInteractive && IsCurrentlyMeasuringWhiteBalance)
            {
                ((UIElement)mouseButtonEventArgs.Source).CaptureMouse();
                return;
            }

            if (_feeler == null)
            {
                return;
            }
            
            ((UIElement) mouseButtonEventArgs.Source).CaptureMouse();
            // Positions are taken relative to the feeler, the same frame that PositionX and
            // PositionY use; the capture above keeps move and up events arriving while the pointer
            // is outside the feeler.
            StartInputEvent(Mouse.GetPosition(_feeler));
            mouseButtonEventArgs.Handled = true;
        }

        private void FeelerOnMouseMove(object sender, MouseEventArgs mouseEventArgs)
        {
            if (!_isMouseDown)
            {
                return;
            }

            // ContinueInputEvent ignores the move unless the control is interactive and zoomed.
            ContinueInputEvent(Mouse.GetPosition(_feeler));
            mouseEventArgs.Handled = true;
        }

        private void FeelerOnMouseLeftButtonUp(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            _isMouseDown = false;
            mouseButtonEventArgs.Handled = true;

            // Handlers are attached only when the feeler exists, so reaching this point with a
            // null feeler is reported as an error.
            if (_feeler == null)
            {
                throw new InvalidOperationException("Can't zoom or move image if '_feeler' is null. " +
                                               "At Zoomer.FeelerOnMouseLeftButtonUp.");
            }

            ((UIElement) mouseButtonEventArgs.Source).ReleaseMouseCapture();

            // The release point, relative to the feeler, decides between the end of a drag, a tap,
            // a double tap and a white-balance measurement.
            CompleteInputEvent(mouseButtonEventArgs.GetPosition(_feeler));
        }

#region Touch events

        private void OnManipulationStarting(object sender, ManipulationStartingEventArgs e)
        {
            // Makes the Zoomer the reference frame, so ManipulationOrigin and the translations are
            // measured relative to the whole control rather than the feeler.
            e.ManipulationContainer = this;
            e.Handled = true;
        }

        private void OnManipulationStarted(object sender, ManipulationStartedEventArgs e)
        {
            StartInputEvent(e.ManipulationOrigin);
            e.Handled = true;
        }

        private void OnManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            // When panning is not allowed, the manipulation is completed at once, which raises
            // ManipulationCompleted and so leads to tap handling.
            if (!IsInteractive || _feeler == null || !IsZoomed)
            {
                e.Complete();
                return;
            }

            // Touch reports relative deltas, so the absolute point is rebuilt from the last point,
            // and ContinueInputEvent then pans by that same delta.
            ContinueInputEvent(new Point(_lastMovePoint.X + e.DeltaManipulation.Translation.X,
                           _lastMovePoint.Y + e.DeltaManipulation.Translation.Y));
            e.Handled = true;
        }

        private void OnManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            // The release point is the origin plus the total translation, so a finger that has not
            // moved gives a zero vector and counts as a tap.
            CompleteInputEvent(new Point(e.ManipulationOrigin.X + e.TotalManipulation.Translation.X,
                           e.ManipulationOrigin.Y + e.TotalManipulation.Translation.Y));
            e.Handled = true;
        }

        #endregion

        private void StartInputEvent(Point point)
        {
            _startInputEventPoint = point;
            _lastMovePoint = _startInputEventPoint;
            // The zoomed image is hidden as soon as a press begins, before any pan can move the
            // view.
            IsZoomedImageVisible = false;
        }

        private void ContinueInputEvent(Point point)
        {
            // Panning happens only in interactive mode at a desired ratio of exactly 100.
            if (!IsInteractive || _feeler == null || !IsZoomed)
            {
                return;
            }

            ChangePositionPoint(point);
            _lastMovePoint = point;
        }

        private void CompleteInputEvent(Point releasePoint)
        {
            var tapTimestamp = DateTime.Now;

            // The distance between press and release. With the 2 px tolerance below, a 3 px shift
            // counts as a drag and a 1 px jitter counts as a tap.
            var vector = new Vector(_startInputEventPoint.X - releasePoint.X, _startInputEventPoint.Y - releasePoint.Y);

            if (IsInteractive && !IsCurrentlyMeasuringWhiteBalance)
            {
               // Tolerance
                if (vector.Length > 2)
                {
                    // After a drag the viewport has moved, so a zoomed image for the new area is
                    // requested and no tap handling runs.
                    AskForNewZoomedImage();
                    return;
                }

                // Double click
                if ((tapTimestamp - _firstClickTimestamp).TotalMilliseconds < ZOOMER_DOUBLE_CLICK_TIMESPAN)
                {
                    // For example, taps at 0 ms and 250 ms give 250 < 400, so the pending
                    // single-tap task is cancelled and the double click is handled instead.
                    if (_singleClickCancelation != null)
                    {
                        _singleClickCancelation.Cancel();
                    }

                    OnDoubleClick(releasePoint);
                    return;
                }

                // single click
                _singleClickCancelation = new CancellationTokenSource();
                // This timestamp opens the window for a second tap; if that tap arrives in time,
                // the pending action is cancelled through the token.
                _firstClickTimestamp = tapTimestamp;

                // After the delay, the continuation recentres the view when zoomed and raises Tap,
                // on the synchronization context captured here. NotOnCanceled together with the
                // token skips it after a double click. Capturing the context needs a current
                // synchronization context, which the input handlers on the UI thread provide.
                Task.Delay(ZOOMER_DOUBLE_CLICK_TIMESPAN, _singleClickCancelation.Token)
                                     .ContinueWith(_ =>
                                     {
                                         MoveCenterToNewPoint(releasePoint, true);
                                         OnSingleClick();
                                         _singleClickCancelation = null;
                                     },
                                     _singleClickCancelation.Token,
                                     TaskContinuationOptions.NotOnCanceled,
                                     TaskScheduler.FromCurrentSynchronizationContext());
                return;

            }

           
            // Reached when the control is not interactive or is measuring, so measuring takes
            // priority over zoom and tap handling; a tap while neither interactive nor measuring
            // does nothing.
            if (IsCurrentlyMeasuringWhiteBalance)
            {
                MeasureWhiteBalance(releasePoint);
            }
        }

        /// <summary>
        /// True only at a desired ratio of exactly 100; both the fit view (null) and any other
        /// ratio count as not zoomed.
        /// </summary>
        private bool IsZoomed
        {
            get
            {
                return DesiredZoomRatio != null && DesiredZoomRatio == 100;
            }
        }

        /// <summary>
        /// Toggles between the fit view and 100 percent. When zooming in, the new ratio is applied
        /// on a later dispatcher turn, so MoveCenterToNewPoint still converts the tap with the
        /// ActualZoomRatio under which it was made. When zooming out, the ratio is already null, so
        /// MoveCenterToNewPoint returns at once.
        /// </summary>
        private void OnDoubleClick(Point where)
        {
            if (FullImage == null)
            {
                return;
            }

            if (IsZoomed)
            {
                ResetZoom();
            }
            else
            {
                DesiredZoomRatio = 100.0;
                IsInZoom = true;
            }
            MoveCenterToNewPoint(where, true);
        }

        private void OnSingleClick()
        {
            RaiseTapEvent();
        }

        private void MeasureWhiteBalance(Point releasePoint)
        {
            if (_feeler == null)
            {
                return;
            }

            // measurementPoints are point of interest of the screen (image) when application in zoomed mode.
            // That is for example for measurementPoint effective offset in pixels of zoomed image is (youPosition - likeNotZoomedImagePosition).
            // factor 100/ActualZoomRatio needed for real proportion of zoomed image. 
            // This point should be in pixels no more no less because further is used is calculation.
            double measurementPointX = (releasePoint.X - PositionX) * (100 / ActualZoomRatio);
            double measurementPointY = (releasePoint.Y - PositionY)  * (100 / ActualZoomRatio);
            
            // For example, release (500, 400), position (-100, 0) and ratio 50 give ((500 + 100) *
            // 2, 400 * 2) = (1200, 800) in full-image pixels; unlike in MoveCenterToNewPoint, the
            // values are not truncated.
            RaiseRequestWhiteBalanceEvent( new Point(measurementPointX, measurementPointY ));
        }
        
        /// <summary>
        /// Pans by the pointer delta, clamped to [feeler size * ratio / 100 - image size, 0]; for
        /// example, a feeler of 800 and an image of 4000 at 100 percent allow PositionX from -3200
        /// to 0. DesiredCenter is then recomputed from the clamped offset, so PositionX -1550 gives
        /// (400 + 1550) / 4000 = 0.4875, and the zoomed rectangle is updated to match.
        /// </summary>
        private void ChangePositionPoint(Point currentPoint)
        {
            if (_feeler == null)
            {
                return;
            }

            var positionX = PositionX + (int)(currentPoint.X - _lastMovePoint.X);
            PositionX = (int)Math.Max(Math.Min(0, positionX), _feeler.ActualWidth * ActualZoomRatio / 100 - ImageDimensions.Width);

            var positionY = PositionY + (int)(currentPoint.Y - _lastMovePoint.Y);
            PositionY = (int)Math.Max(Math.Min(0, positionY), _feeler.ActualHeight * ActualZoomRatio / 100 - ImageDimensions.Height);

            DesiredCenter = new Point((_feeler.ActualWidth / 2 - PositionX) * 100 / ActualZoomRatio / ImageDimensions.Width,
                (_feeler.ActualHeight / 2 - PositionY) * 100 / ActualZoomRatio / ImageDimensions.Height);
            CalculateAndSetZoomedRectangle();
        }

        private void FeelerOnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            var feelerControl = sender as FrameworkElement;

            if (feelerControl == null)
            {
                return;
            }

            // Size changes of a hidden feeler are skipped; FeelerOnIsVisibleChanged does the same
            // work when the feeler becomes visible.
            if (!feelerControl.IsVisible)
            {
                return;
            }

            // Changes of 1 px or less on an axis are ignored, so small layout jitter does not
            // trigger repositioning and a new zoomed-image request.
            var heightChanged = e.HeightChanged ? Math.Abs(e.NewSize.Height - e.PreviousSize.Height) > 1 : false;
            var widthChanged = e.WidthChanged ? Math.Abs(e.NewSize.Width - e.PreviousSize.Width) > 1 : false;

            if (!heightChanged && !widthChanged)
            {
                return;
            }

            IsZoomedImageVisible = false;

            // Both the fit ratio and the requested rectangle depend on the feeler size, so the
            // view is repositioned at once and a matching zoomed image is requested.
            DoRepositioning(false);

            AskForNewZoomedImage();
        }

        private void FeelerOnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                IsZoomedImageVisible = false;
                DoRepositioning(false);
                AskForNewZoomedImage();
            }
        }

        /// <summary>
        /// Converts a feeler point to full-image pixels, truncated, and then to a normalized
        /// centre; for example, point (400, 300) with position (0, 0) at ratio 20 gives (2000,
        /// 1500), which on a 4000 by 3000 image is (0.5, 0.5). Does nothing in the fit view.
        /// </summary>
        private void MoveCenterToNewPoint(Point releasePoint, bool animated)
        {
            if (DesiredZoomRatio == null)
            {
                return;
            }

            double measurementPointX = (int)((releasePoint.X - PositionX) * 100 / ActualZoomRatio);
            double measurementPointY = (int)((releasePoint.Y - PositionY) * 100 / ActualZoomRatio);
            DesiredCenter = new Point(measurementPointX / ImageDimensions.Width,
                measurementPointY / ImageDimensions.Height);
            DoRepositioning(animated);
            AskForNewZoomedImage();
        }

        /// <summary>
        /// Clamps each coordinate into the rectangle, with the edges included.
        /// </summary>
        private static Point ClipToBoundsCalculate(Point val, Rect bounds)
        {
            return new Point(Math.Min(Math.Max(bounds.X, val.X), bounds.X + bounds.Width),
                             Math.Min(Math.Max(bounds.Y, val.Y), bounds.Y + bounds.Height));
        }

        /// <summary>
        /// Needs a non-null DesiredZoomRatio and feeler; it is reached only through
        /// ContinueInputEvent while zoomed, or after AskForNewZoomedImage has checked both. For
        /// example, centre (0.4875, 0.5) on 4000 by 3000 with an 800 by 600 feeler gives top-left
        /// (1550, 1200), inside 0..3200 by 0..2400, and a size of 800 by 600 at ratio 100, where +
        /// 0.5 rounds to the nearest pixel.
        /// </summary>
        private Rectangle CalculateAndSetZoomedRectangle()
        {
            var ratio = DesiredZoomRatio.Value;
            var width = _feeler.ActualWidth;
            var height = _feeler.ActualHeight;

            var topLeft = new Point (DesiredCenter.X * ImageDimensions.Width, DesiredCenter.Y * ImageDimensions.Height);
            topLeft.Offset(-width / 2, -height / 2);

            var bounds = new Rect(0, 0, ImageDimensions.Width - width, ImageDimensions.Height - height);
            var clippedTopLeft = ClipToBoundsCalculate(topLeft, bounds);

            var rect = new Rectangle((int)clippedTopLeft.X, (int)clippedTopLeft.Y,
                                            (int) (width * ratio / 100 + 0.5), (int) (height * ratio/ 100 + 0.5));
            CurentZoomingPositionRectangle = rect;
            return rect;
        }

        private void AskForNewZoomedImage()
        {
            // With a null ratio or no feeler, the request becomes a ResetZoom instead of a new
            // zoomed-image request.
            if (_feeler == null || DesiredZoomRatio == null)
            {
                ResetZoom();
                return;
            }

            AskForNewZoomedImage(CalculateAndSetZoomedRectangle());
        }

        private void AskForNewZoomedImage(Rectangle rect)
        {
            var feelerWidth = _feeler.ActualWidth;
            var feelerHeight = _feeler.ActualHeight;
            // The destination is the feeler area starting at (0, 0), truncated to whole pixels.
            var destinationRect = new Rectangle(0, 0, (int)feelerWidth, (int)feelerHeight);

            RequestZoomedImage(rect, destinationRect);
        }

        /// <summary>
        /// The fit ratio in percent, limited by the tighter axis; for example, a feeler of 800 by
        /// 600 and an image of 4000 by 2000 give min(0.2, 0.3) * 100 = 20. An image smaller than
        /// the feeler gives more than 100, which the coercion cuts to 100 when it is applied to
        /// ActualZoomRatio. Returns 0 without a feeler or with a near-zero image side.
        /// </summary>
        private double GetRatioAccordingToFeeler()
        {
            if (_feeler == null || Math.Abs(ImageDimensions.Height) < Epsilon || Math.Abs(ImageDimensions.Width) < Epsilon)
            {
                return 0;
            }
            return Math.Min(_feeler.ActualWidth / ImageDimensions.Width, _feeler.ActualHeight / ImageDimensions.Height) * 100;
        }

        private void OnIsInteractivePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Leaving interactive mode drops any zoom before the handlers are re-evaluated.
            if (!(bool)e.NewValue)
            {
                ResetZoom();
            }

            DecideIfShouldConnectToOrDisconnectFromEvents();
        }

        private void OnIsEnabledChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            DecideIfShouldConnectToOrDisconnectFromEvents();
        }
    }
}
