/*
 * Extends the WPF ComboBox with a templated dropdown that can be stepped through with minus and
 * plus buttons, scrolled sideways by the mouse wheel when horizontal, and placed against the
 * window edges when it opens. OnApplyTemplate finds the two step buttons and the dropdown
 * ScrollViewer, and SetCommands gives the buttons the shared SelectNext and SelectPrevious routed
 * commands, which the constructor's command bindings answer. On opening, InvalidatePositions picks
 * an AnimationDirection and sets PopupPlacementRect, and the Dimmer singleton stays on until the
 * dropdown closes.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace brameRen.Client.Shared.Controls.OverlayCombo
{
    public class OverlayComboBox : ComboBox
    {
        /// <summary>
        /// Screen position of the control's top-left corner from the last InvalidatePositions run
        /// that got past its early return.
        /// </summary>
        private Point _lastRelativePoint;
        /// <summary>
        /// Template step buttons, found in OnApplyTemplate; they stay null when the template lacks
        /// the parts, and SetCommands then does nothing.
        /// </summary>
        private ButtonBase _plsBut;
        private ButtonBase _minButton;
        /// <summary>
        /// Kept in a field so the same delegate instance can be removed from an old ScrollViewer
        /// when the template is applied again.
        /// </summary>
        private readonly MouseWheelEventHandler _mouseWheelEventHandler;
        private ScrollViewer _scrollViewer;

        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(OverlayComboBox), new UIPropertyMetadata(Orientation.Vertical));
        public static readonly DependencyProperty HeaderContentProperty = DependencyProperty.Register("HeaderContent", typeof(string), typeof(OverlayComboBox), new UIPropertyMetadata(string.Empty));
        public static readonly DependencyProperty IsForceAnimationDownProperty = DependencyProperty.Register("IsForceAnimationDown", typeof(bool), typeof(OverlayComboBox), new UIPropertyMetadata(false));
        public static readonly DependencyProperty IsSimpleLayoutProperty = DependencyProperty.Register("IsSimpleLayout", typeof(bool), typeof(OverlayComboBox), new UIPropertyMetadata(false));
        public static readonly DependencyProperty AnimationDirectionProperty = DependencyProperty.Register("AnimationDirection", typeof(AnimationDirectionEnum), typeof(OverlayComboBox), new UIPropertyMetadata(AnimationDirectionEnum.UpDown));
        public static readonly DependencyProperty ListTopProperty = DependencyProperty.Register("ListTop", typeof(double), typeof(OverlayComboBox), new UIPropertyMetadata(0.0));
        public static readonly DependencyProperty ListBottomProperty = DependencyProperty.Register("ListBottom", typeof(double), typeof(OverlayComboBox), new UIPropertyMetadata(0.0));
        public static readonly DependencyProperty ListLeftProperty = DependencyProperty.Register("ListLeft", typeof(double), typeof(OverlayComboBox), new UIPropertyMetadata(0.0));
        public static readonly DependencyProperty ContentOffsetProperty = DependencyProperty.Register("ContentOffset", typeof(double), typeof(OverlayComboBox), new UIPropertyMetadata(0.0));
        public static readonly DependencyProperty ListHeaderProperty = DependencyProperty.Register("ListHeader", typeof(string), typeof(OverlayComboBox), null);
        /// <summary>
        /// Changing this swaps which command each step button runs; the callback covers changes
        /// made after the template is applied, while OnApplyTemplate covers values set before the
        /// buttons existed.
        /// </summary>
        public static readonly DependencyProperty IsReversedItemsProperty = DependencyProperty.Register(
            "IsReversedItems", typeof(bool), typeof(OverlayComboBox), new UIPropertyMetadata(false,
                (s, e) =>
                {                    
                    if (s is OverlayComboBox c)
                    {
                        SetCommands(c, (bool)e.NewValue);
                    }
                }));
        public static readonly DependencyProperty ListHeightProperty = DependencyProperty.Register(
            "ListHeight",
            typeof(double),
            typeof(OverlayComboBox),
            new UIPropertyMetadata(0.0));

        public static readonly DependencyProperty PopupPlacementRectProperty = DependencyProperty.Register("PopupPlacementRect", typeof(Rect), typeof(OverlayComboBox), new UIPropertyMetadata(null));

        /// <summary>
        /// Shared by all instances. Each instance binds its own handlers in CommandBindings, so a
        /// step button's command is handled by the combo box that contains it.
        /// </summary>
        public static readonly RoutedCommand SelectNextCommand = new RoutedCommand();
        public static readonly RoutedCommand SelectPreviousCommand = new RoutedCommand();

        static OverlayComboBox()
        {
            // Makes WPF look up the theme style keyed by this type rather than the ComboBox style,
            // so the template with the PART_ buttons is used.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(OverlayComboBox), new FrameworkPropertyMetadata(typeof(OverlayComboBox)));
        }

        public OverlayComboBox()
        {
            _mouseWheelEventHandler = (sender, args) =>
            {
                // Wheel input is redirected only for a horizontal list; in vertical mode the
                // ScrollViewer scrolls as usual.
                if (Orientation != Orientation.Horizontal)
                {
                    return;
                }

                var scrollViewer = _scrollViewer;
                if (scrollViewer == null)
                {
                    return;
                }

                // A positive Delta (wheel turned away from the user) moves one line left, a
                // negative or zero Delta one line right.
                if (args.Delta > 0)
                {
                    scrollViewer.LineLeft();
                }
                else
                {
                    scrollViewer.LineRight();
                }

                // Handling the preview event stops the bubbling MouseWheel that the ScrollViewer
                // would otherwise use to scroll vertically.
                args.Handled = true;
            };

            CommandBindings.Add(new CommandBinding(SelectNextCommand, SelectedNextCommandExecuted, SelectNextCommandCanExecute));
            CommandBindings.Add(new CommandBinding(SelectPreviousCommand, SelectPreviousCommandExecuted, SelectPreviousCommandCanExecute));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _minButton = (ButtonBase)GetTemplateChild("PART_minusBtn");
            _plsBut = (ButtonBase)GetTemplateChild("PART_plusBtn");
            // Detaches from the previous ScrollViewer first, so a reapplied template does not
            // leave two scroll viewers calling the handler.
            if (_scrollViewer != null)
            {
                _scrollViewer.PreviewMouseWheel -= _mouseWheelEventHandler;
            }
            _scrollViewer = (ScrollViewer)GetTemplateChild("DropDownScrollViewer");
            if (_scrollViewer != null)
            {
                _scrollViewer.PreviewMouseWheel += _mouseWheelEventHandler;
            }
            // Needed here because an IsReversedItems value set before the template existed found
            // no buttons to update.
            SetCommands(this, IsReversedItems);
        }

        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        public string HeaderContent
        {
            get { return (string)GetValue(HeaderContentProperty); }
            set { SetValue(HeaderContentProperty, value); }
        }

        public bool IsForceAnimationDown
        {
            get { return (bool)GetValue(IsForceAnimationDownProperty); }

            set { SetValue(IsForceAnimationDownProperty, value); }
        }

        public bool IsSimpleLayout
        {
            get { return (bool)GetValue(IsSimpleLayoutProperty); }

            set { SetValue(IsSimpleLayoutProperty, value); }
        }

        public AnimationDirectionEnum AnimationDirection
        {
            get { return (AnimationDirectionEnum)GetValue(AnimationDirectionProperty); }

            set { SetValue(AnimationDirectionProperty, value); }
        }

        public double ListTop
        {
            get { return (double)GetValue(ListTopProperty); }

            set { SetValue(ListTopProperty, value); }
        }

        public double ListBottom
        {
            get { return (double)GetValue(ListBottomProperty); }

            set { SetValue(ListBottomProperty, value); }
        }

        public double ListLeft
        {
            get { return (double)GetValue(ListLeftProperty); }

            set { SetValue(ListLeftProperty, value); }
        }

        public double ContentOffset
        {
            get { return (double)GetValue(ContentOffsetProperty); }

            set { SetValue(ContentOffsetProperty, value); }
        }

        public string ListHeader
        {
            get { return (string)GetValue(ListHeaderProperty); }
            set { SetValue(ListHeaderProperty, value); }
        }

        public bool IsReversedItems
        {
            get { return (bool)GetValue(IsReversedItemsProperty); }
            set { SetValue(IsReversedItemsProperty, value); }
        }

        public double ListHeight
        {
            get { return (double)GetValue(ListHeightProperty); }
            set { SetValue(ListHeightProperty, value); }
        }

        public Rect PopupPlacementRect
        {
            get { return (Rect)GetValue(PopupPlacementRectProperty); }
            set { SetValue(PopupPlacementRectProperty, value); }
        }

        /// <summary>
        /// async void because it overrides a void method; the work after the await runs back on the
        /// UI thread.
        /// </summary>
        protected override async void OnDropDownOpened(EventArgs e)
        {            
            // Placement is worked out before the base call raises DropDownOpened.
            InvalidatePositions();
            Dimmer.Instance.IsDimming = true;
            base.OnDropDownOpened(e);
            // The scroll call runs 100 ms after the base handler returns, once the dropdown has
            // opened.
            await Task.Delay(100);
            this.ScrollToCenterOfView(SelectedItem);
        }

        protected override void OnDropDownClosed(EventArgs e)
        {
            // Switched off here because OnDropDownOpened switched it on.
            Dimmer.Instance.IsDimming = false;
            base.OnDropDownClosed(e);
        }

        private void InvalidatePositions()
        {
            Point cLocation = PointToScreen(new Point(0, 0));
            // Returns early when the control has not moved on screen since the last run, keeping
            // the earlier AnimationDirection and PopupPlacementRect.
            if (_lastRelativePoint.Equals(cLocation))
            {
                return;
            }

            _lastRelativePoint = cLocation;
            if (Orientation == Orientation.Vertical)
            {
                // Starts from a list centred on the control. Example: ActualHeight 40 and
                // ListHeight 200 give offset -40 - (100 - 20) = -120.
                double offset = -ActualHeight - ((ListHeight / 2) - (ActualHeight / 2));
                AnimationDirection = AnimationDirectionEnum.UpDown;
                var window = Window.GetWindow(this);
                // If the centred list would run past the window height, it opens upward. With the
                // numbers above and Y = 700 in an 800-high window, 700 + 40 - 120 + 200 = 820 >
                // 800, so offset becomes -200 and the direction becomes Up.
                if (window != null && cLocation.Y + ActualHeight + offset + ListHeight > window.ActualHeight)
                {
                    offset = -ListHeight;
                    AnimationDirection = AnimationDirectionEnum.Up;
                }
                // Checked last, so it wins over the Up case: a list whose top edge would go above
                // zero, or one with IsForceAnimationDown set, opens downward. In the example, 700
                // + 40 - 200 = 540 is not negative, so Up stays.
                if (cLocation.Y + ActualHeight + offset < 0 || IsForceAnimationDown)
                {
                    offset = -ActualHeight;
                    AnimationDirection = AnimationDirectionEnum.Down;
                }
            }
            else
            {
                // Same three-way choice along X. ListHeight serves as the list's extent here, and
                // the centred start is half of it minus half the control's width.
                double offset = -((ListHeight / 2) - (ActualWidth / 2));
                AnimationDirection = AnimationDirectionEnum.UpDown;
                var window = Window.GetWindow(this);
                if (window != null && cLocation.X + offset + ListHeight > window.ActualWidth)
                {
                    offset = -ListHeight + ActualWidth;
                    AnimationDirection = AnimationDirectionEnum.Up;
                }
                if (cLocation.X + offset < 0 || IsForceAnimationDown)
                {
                    offset = 0;
                    AnimationDirection = AnimationDirectionEnum.Down;
                }
            }

            // Only the control's screen X and ListTop go into the rect; it has zero size, so it
            // marks a point.
            PopupPlacementRect = new Rect(cLocation.X, ListTop, 0, 0);
        }

        /// <summary>
        /// Static so the IsReversedItems change callback, which only gets the sender object, can
        /// call it. Reversed mode gives the minus button SelectNext and the plus button
        /// SelectPrevious.
        /// </summary>
        private static void SetCommands(OverlayComboBox owner, bool isReversed)
        {
            if (owner._minButton != null && owner._plsBut != null)
            {
                if (!isReversed)
                {
                    owner._minButton.Command = SelectPreviousCommand;
                    owner._plsBut.Command = SelectNextCommand;
                }
                else
                {
                    owner._minButton.Command = SelectNextCommand;
                    owner._plsBut.Command = SelectPreviousCommand;
                }
            }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            // Items that are not already OverlayComboBoxItem get wrapped in one, so every row uses
            // this control's item type.
            return new OverlayComboBoxItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is OverlayComboBoxItem;
        }

        private void SelectNextCommandCanExecute(object sender, CanExecuteRoutedEventArgs canExecuteRoutedEventArgs)
        {
            // With nothing selected (SelectedIndex -1), Next is enabled and goes to Items[0]. With
            // 5 items and index 4, 4 < 4 is false, so Next is disabled.
            canExecuteRoutedEventArgs.CanExecute = SelectedIndex < Items.Count - 1;
        }

        private void SelectPreviousCommandCanExecute(object sender, CanExecuteRoutedEventArgs canExecuteRoutedEventArgs)
        {
            // Disabled at the first item and when nothing is selected (-1).
            canExecuteRoutedEventArgs.CanExecute = SelectedIndex > 0;
        }

        private void SelectPreviousCommandExecuted(object sender, ExecutedRoutedEventArgs executedRoutedEventArgs)
        {
            // Repeats the CanExecute test, because Execute can be called directly without checking
            // CanExecute.
            if (SelectedIndex <= 0)
            {
                return;
            }
            // Setting SelectedItem rather than SelectedIndex; if the list holds equal items twice,
            // selection goes to the first match.
            SelectedItem = Items[SelectedIndex - 1];
        }

        private void SelectedNextCommandExecuted(object sender, ExecutedRoutedEventArgs executedRoutedEventArgs)
        {
            // Guards the upper end the same way; for an empty list, -1 >= -1 returns at once.
            if (SelectedIndex >= Items.Count - 1)
            {
                return;
            }
            SelectedItem = Items[SelectedIndex + 1];
        }
      
    }
}
