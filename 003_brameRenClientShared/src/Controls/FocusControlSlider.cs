using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace brameRen.Client.Shared.Controls
{
    /// <summary>
    /// Slider that raises StartDrag and EndDrag when the thumb drag begins and completes.
    /// </summary>
    [TemplatePart(Name = "PART_Thumb", Type = typeof(Thumb))]
    public class FocusControlSlider : Slider
    {
        public static readonly DependencyProperty ThumbContentTemplateProperty =
            DependencyProperty.Register("ThumbContentTemplate", typeof(DataTemplate), typeof(FocusControlSlider),
                new PropertyMetadata(null, ThumbContentTemplatePropertyChanged));

        static FocusControlSlider()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FocusControlSlider), new FrameworkPropertyMetadata(typeof(FocusControlSlider)));
        }

        /// <summary> 
        /// Function called when ThumbContentTemplate property is changed 
        /// </summary> 
        /// <param name="d">FocusControlSlider</param> 
        /// <param name="e">Argument used for old value and news value of ThumbContentTemplate</param> 
        private static void ThumbContentTemplatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) 
        { 
            ((FocusControlSlider) d).ThumbContentTemplateChanged((DataTemplate) e.OldValue, (DataTemplate) e.NewValue); 
        } 

        /// <summary> 
        /// Raises when ThumbContentTemplate property is changed 
        /// </summary> 
        /// <param name="oldValue">Template which stored as old value before updating process</param> 
        /// <param name="newValue">Template which stores as new value after updating process</param> 
        private void ThumbContentTemplateChanged(DataTemplate oldValue, DataTemplate newValue)
        {
        }

        public DataTemplate ThumbContentTemplate
        {
            get { return (DataTemplate)GetValue(ThumbContentTemplateProperty); }
            set { SetValue(ThumbContentTemplateProperty, value); }
        }

        /// <summary>
        /// The base handler runs first, so the slider's own drag handling has already run when
        /// StartDrag fires.
        /// </summary>
        protected override void OnThumbDragStarted(DragStartedEventArgs e)
        {
            base.OnThumbDragStarted(e);

            StartDrag(this, e);
        }

        protected override void OnThumbDragCompleted(DragCompletedEventArgs e)
        {
            base.OnThumbDragCompleted(e);

            // EndDrag is raised with plain EventArgs handling in mind. Subscribers receive the
            // DragCompletedEventArgs only as EventArgs and must cast to read it.
            EndDrag(this, e);
        }

        /// <summary>
        /// Both events start with an empty delegate, so they can be raised without a null check
        /// even when nothing is subscribed.
        /// </summary>
        public event EventHandler StartDrag = delegate { };

        public event EventHandler EndDrag = delegate { };
    }
}
