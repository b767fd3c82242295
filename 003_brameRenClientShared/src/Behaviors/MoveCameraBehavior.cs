/*
 * Lets the user either click or drag, with the left mouse button, an element placed on a
 * CanvasUniformGrid. A press captures the mouse and brings the moved element to the front. Until
 * the pointer travels past the threshold the gesture counts as a click; after that the element is
 * flagged as custom-placed and follows the pointer. Releasing ends capture, and LostMouseCapture
 * then restores the z-order, the placement flag and the cursor, so cleanup also happens when
 * capture is taken away. The view model receives Click, StartMoving and EndMoving.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;
using brameRen.Client.Shared.Controls;

namespace brameRen.Client.Shared.Behaviors
{
    /// <summary>
    /// Moves camera thumbnail around on <see cref="T:brameRen.Client.Shared.Controls.CanvasUniformGrid"/>.
    /// </summary>
    public class MoveCameraBehavior : Behavior<FrameworkElement>
    {
        /// <summary>
        /// While the pointer stays closer than this distance to the press point, the gesture
        /// remains a click.
        /// </summary>
        private const double _minimalDelta = 4;

        /// <summary>
        /// Using a DependencyProperty as the backing store for MovableViewModel. 
        /// </summary>
        public static readonly DependencyProperty MovableViewModelProperty =
            DependencyProperty.Register(nameof(MovableViewModel),
                                        typeof(IMovableViewModel),
                                        typeof(MoveCameraBehavior));

        /// <summary>
        /// Using a DependencyProperty as the backing store for IsEnabled. 
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty =
            DependencyProperty.Register(nameof(IsEnabled),
                                        typeof(bool),
                                        typeof(MoveCameraBehavior),
                                        new PropertyMetadata(true));


        public IMovableViewModel MovableViewModel
        {
            get => (IMovableViewModel)GetValue(MovableViewModelProperty);

            set => SetValue(MovableViewModelProperty, value);
        }

        public bool IsEnabled
        {
            get => (bool)GetValue(IsEnabledProperty);

            set => SetValue(IsEnabledProperty, value);
        }

        private Point _touchPosition;
        private bool _isMouseCaptured;
        private bool _waitForClick;
        private FrameworkElement _movableElement;

        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.Loaded += AssociatedObject_Loaded;
            AssociatedObject.MouseLeftButtonDown += AssociatedObject_MouseLeftButtonDown;
            AssociatedObject.MouseMove += AssociatedObject_MouseMove;
            AssociatedObject.MouseLeftButtonUp += AssociatedObject_MouseLeftButtonUp;
        }

        /// <summary>
        /// Runs once. It walks up the visual tree to the ancestor whose parent is the
        /// CanvasUniformGrid, because that child carries the grid's Left and Top values. If there
        /// is no such grid, the walk ends at null and _movableElement stays null.
        /// </summary>
        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            AssociatedObject.Loaded -= AssociatedObject_Loaded;
            if (_movableElement != null)
            {
                return;
            }
            DependencyObject current = AssociatedObject;
            while(current != null)
            {
                DependencyObject parent = VisualTreeHelper.GetParent(current);
                if (parent is CanvasUniformGrid)
                {
                    break;
                }
                current = parent;
            }
            _movableElement = current as FrameworkElement;
        }

        private void AssociatedObject_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!IsEnabled || AssociatedObject != sender)
            {
                return;
            }

            // If capture fails nothing else is set up, so later moves and releases are ignored.
            _isMouseCaptured = AssociatedObject.CaptureMouse();

            if (_isMouseCaptured)
            {
                AssociatedObject.LostMouseCapture += AssociatedObject_LostMouseCapture;
                _touchPosition = e.GetPosition(AssociatedObject);
                Panel.SetZIndex(_movableElement, 1);
                _waitForClick = true;
            }
        }

        private void AssociatedObject_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if(AssociatedObject != sender)
            {
                return;
            }

            if (!_isMouseCaptured)
            {
                return;
            }

            // Read before releasing, because releasing raises LostMouseCapture, which clears
            // _waitForClick.
            var isClick = _waitForClick;

            AssociatedObject.ReleaseMouseCapture();

            if(isClick)
            {
                MovableViewModel?.Click();
            }
        }

        private void AssociatedObject_MouseMove(object sender, MouseEventArgs e)
        {
            if (AssociatedObject != sender)
            {
                return;
            }

            if (!_isMouseCaptured)
            {
                return;
            }

            // The element moves by each offset, so the pointer's position relative to it returns
            // near the press point and each offset stays incremental. For a press at (10,10), a
            // move to (13,12) has length about 3.6 and is ignored. A move to (14,13) has length 5,
            // which starts the drag and shifts the element by (4,3).
            Vector offset = e.GetPosition(AssociatedObject) - _touchPosition;

            if (_waitForClick)
            {
                if (offset.Length < _minimalDelta)
                {
                    return;
                }

                CanvasUniformGrid.SetIsCustomPlace(_movableElement, true);
                _waitForClick = false;
                MovableViewModel?.StartMoving();
                AssociatedObject.Cursor = Cursors.SizeAll;
            }

            double left = CanvasUniformGrid.GetLeft(_movableElement) + offset.X;
            double top = CanvasUniformGrid.GetTop(_movableElement) + offset.Y;

            CanvasUniformGrid.SetLeft(_movableElement, left);
            CanvasUniformGrid.SetTop(_movableElement, top);
        }

        private void AssociatedObject_LostMouseCapture(object sender, MouseEventArgs e)
        {
            // Unsubscribed here so the next press, which adds it again, does not leave a second
            // handler attached.
            AssociatedObject.LostMouseCapture -= AssociatedObject_LostMouseCapture;
            // Saved before the flags are cleared, because a plain click never changed the cursor
            // or called StartMoving, so only a drag that started is ended below.
            var isClick = _waitForClick;
            _isMouseCaptured = false;
            _waitForClick = false;
            Panel.SetZIndex(_movableElement, 0);
            CanvasUniformGrid.SetIsCustomPlace(_movableElement, false);

            if(!isClick)
            {
                AssociatedObject.Cursor = Cursors.Arrow;
                MovableViewModel?.EndMoving();
            }
        }
    }
}
