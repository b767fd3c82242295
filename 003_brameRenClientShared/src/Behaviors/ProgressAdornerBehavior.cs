/*
 * Abstract base for behaviors that show a progress adorner over an element. It reuses the
 * adorner's own dependency properties through AddOwner, so values set on the behavior use the same
 * property identities and metadata as the adorner. Derived classes build or refresh their adorner
 * in Update, which runs on attach if the element is already loaded and on every Loaded event. They
 * drop it in Release, which runs on every Unloaded event.
 */
using System.Windows;
using System.Windows.Interactivity;
using System.Windows.Media;
using brameRen.Client.Shared.Controls;

namespace brameRen.Client.Shared.Behaviors
{
    public abstract class ProgressAdornerBehavior : Behavior<FrameworkElement>
    {
        /// <summary>
        /// AddOwner registers this type as another owner of the existing property instead of
        /// declaring a new one.
        /// </summary>
        public static readonly DependencyProperty IsIndeterminateProperty =
            ProgressAdorner.IsIndeterminateProperty.AddOwner(typeof(ProgressAdornerBehavior));

        public static readonly DependencyProperty ValueProperty =
            ProgressAdorner.ValueProperty.AddOwner(typeof(ProgressAdornerBehavior));

        public static readonly DependencyProperty MinimumProperty =
            ProgressAdorner.MinimumProperty.AddOwner(typeof(ProgressAdornerBehavior));

        public static readonly DependencyProperty MaximumProperty =
            ProgressAdorner.MaximumProperty.AddOwner(typeof(ProgressAdornerBehavior));

        public static readonly DependencyProperty StrokeThicknessProperty =
            ProgressAdorner.StrokeThicknessProperty.AddOwner(typeof(ProgressAdornerBehavior));

        public static readonly DependencyProperty ForegroundhProperty =
            ProgressAdorner.ForegroundProperty.AddOwner(typeof(ProgressAdornerBehavior));

        public static readonly DependencyProperty BackgroundhProperty =
            ProgressAdorner.BackgroundProperty.AddOwner(typeof(ProgressAdornerBehavior));

        public bool IsIndeterminate
        {
            get => (bool)GetValue(IsIndeterminateProperty);

            set => SetValue(IsIndeterminateProperty, value);
        }

        public double Value
        {
            get => (double)GetValue(ValueProperty);

            set => SetValue(ValueProperty, value);
        }

        public double Minimum
        {
            get => (double)GetValue(MinimumProperty);

            set => SetValue(MinimumProperty, value);
        }

        public double Maximum
        {
            get => (double)GetValue(MaximumProperty);

            set => SetValue(MaximumProperty, value);
        }

        public double StrokeThickness
        {
            get => (double)GetValue(StrokeThicknessProperty);

            set => SetValue(StrokeThicknessProperty, value);
        }

        public Brush Foreground
        {
            get => (Brush)GetValue(ForegroundhProperty);

            set => SetValue(ForegroundhProperty, value);
        }

        public Brush Background
        {
            get => (Brush)GetValue(BackgroundhProperty);

            set => SetValue(BackgroundhProperty, value);
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Loaded += OnLoaded;
            AssociatedObject.Unloaded += OnUnloaded;

            // An element that is already loaded raises no Loaded event until it is reloaded, so
            // the first Update happens here.
            if (AssociatedObject.IsLoaded)
            {
                Update();
            }
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            Release();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            Update();
        }

        /// <summary>
        /// May run several times over the element's life, once per Loaded event, including after a
        /// Release when the element was unloaded and loaded again.
        /// </summary>
        protected abstract void Update();

        /// <summary>
        /// Called on each Unloaded event; a later Loaded event calls Update again.
        /// </summary>
        protected abstract void Release();
    }
}
