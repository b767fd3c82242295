using System;
using System.Windows;
using System.Windows.Controls;

namespace brameRen.Client.Shared.Controls
{
    /// <summary>
    /// Uniform grid that fills its cells in child order. A child with IsCustomPlace is drawn at its
    /// Left/Top, as on a canvas, until it snaps back. Row/Column tell each child's cell: its slot,
    /// or, while custom placed, the cell under its centre, so a drop position can renumber the items.
    /// </summary>
    public class CanvasUniformGrid : Panel
    {
        public static readonly DependencyProperty RowsProperty = DependencyProperty.Register(nameof(Rows), typeof(int), typeof(CanvasUniformGrid),
            new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.AffectsMeasure));

        public static readonly DependencyProperty ColumnsProperty = DependencyProperty.Register(nameof(Columns), typeof(int), typeof(CanvasUniformGrid),
            new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.AffectsMeasure));

        public static readonly DependencyProperty IsCustomPlaceProperty = DependencyProperty.RegisterAttached("IsCustomPlace", typeof(bool), typeof(CanvasUniformGrid),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsParentArrange | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsCustomPlaceChanged));

        public static readonly DependencyProperty LeftProperty = DependencyProperty.RegisterAttached("Left", typeof(double), typeof(CanvasUniformGrid),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsParentArrange | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnPlaceChanged));

        public static readonly DependencyProperty TopProperty = DependencyProperty.RegisterAttached("Top", typeof(double), typeof(CanvasUniformGrid),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsParentArrange | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnPlaceChanged));

        public static readonly DependencyProperty RowProperty = DependencyProperty.RegisterAttached("Row", typeof(int), typeof(CanvasUniformGrid),
            new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty ColumnProperty = DependencyProperty.RegisterAttached("Column", typeof(int), typeof(CanvasUniformGrid),
            new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        private int _rows = 1;
        private int _columns = 1;
        private Size _cell;

        public int Rows { get => (int)GetValue(RowsProperty); set => SetValue(RowsProperty, value); }
        public int Columns { get => (int)GetValue(ColumnsProperty); set => SetValue(ColumnsProperty, value); }

        // The setters keep a binding set by a style (e.g. to the item's view model) and update its source.
        public static bool GetIsCustomPlace(UIElement element) => (bool)element.GetValue(IsCustomPlaceProperty);
        public static void SetIsCustomPlace(UIElement element, bool value) => element.SetCurrentValue(IsCustomPlaceProperty, value);
        public static double GetLeft(UIElement element) => (double)element.GetValue(LeftProperty);
        public static void SetLeft(UIElement element, double value) => element.SetCurrentValue(LeftProperty, value);
        public static double GetTop(UIElement element) => (double)element.GetValue(TopProperty);
        public static void SetTop(UIElement element, double value) => element.SetCurrentValue(TopProperty, value);
        public static int GetRow(UIElement element) => (int)element.GetValue(RowProperty);
        public static void SetRow(UIElement element, int value) => element.SetCurrentValue(RowProperty, value);
        public static int GetColumn(UIElement element) => (int)element.GetValue(ColumnProperty);
        public static void SetColumn(UIElement element, int value) => element.SetCurrentValue(ColumnProperty, value);

        /// <summary>
        /// A drag starts from the child's slot, so its Left/Top are set to the slot's corner.
        /// </summary>
        private static void OnIsCustomPlaceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue && d is UIElement child && System.Windows.Media.VisualTreeHelper.GetParent(child) is CanvasUniformGrid grid)
            {
                int index = grid.InternalChildren.IndexOf(child);
                SetLeft(child, index % grid._columns * grid._cell.Width);
                SetTop(child, index / grid._columns * grid._cell.Height);
            }
        }

        private static void OnPlaceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is UIElement child && GetIsCustomPlace(child) && System.Windows.Media.VisualTreeHelper.GetParent(child) is CanvasUniformGrid grid
                && grid._cell.Width > 0 && grid._cell.Height > 0)
            {
                SetColumn(child, Clamp((int)Math.Floor((GetLeft(child) + grid._cell.Width / 2) / grid._cell.Width), grid._columns));
                SetRow(child, Clamp((int)Math.Floor((GetTop(child) + grid._cell.Height / 2) / grid._cell.Height), grid._rows));
            }
        }

        private static int Clamp(int value, int count) => Math.Max(0, Math.Min(count - 1, value));

        protected override Size MeasureOverride(Size availableSize)
        {
            int count = Math.Max(1, InternalChildren.Count);
            _columns = Columns > 0 ? Columns : Rows > 0 ? (count + Rows - 1) / Rows : (int)Math.Ceiling(Math.Sqrt(count));
            _rows = Rows > 0 ? Rows : (count + _columns - 1) / _columns;
            var cell = new Size(availableSize.Width / _columns, availableSize.Height / _rows);
            double width = 0, height = 0;
            foreach (UIElement child in InternalChildren)
            {
                child.Measure(cell);
                width = Math.Max(width, child.DesiredSize.Width);
                height = Math.Max(height, child.DesiredSize.Height);
            }
            return new Size(width * _columns, height * _rows);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            _cell = new Size(finalSize.Width / _columns, finalSize.Height / _rows);
            for (int i = 0; i < InternalChildren.Count; i++)
            {
                UIElement child = InternalChildren[i];
                if (GetIsCustomPlace(child))
                {
                    child.Arrange(new Rect(new Point(GetLeft(child), GetTop(child)), _cell));
                    continue;
                }
                SetRow(child, i / _columns);
                SetColumn(child, i % _columns);
                child.Arrange(new Rect(new Point(i % _columns * _cell.Width, i / _columns * _cell.Height), _cell));
            }
            return finalSize;
        }
    }
}
