/*
 * Holds the luminance and red, green and blue point collections of a histogram and raises
 * PropertyChanged whenever one of them is assigned, so that views bound to these properties pick
 * up the new points. Changing the points inside an existing collection raises no PropertyChanged
 * from this class; only assigning a collection does.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;

namespace brameRen.Common.Capturing
{
    public sealed class HistogramRepresentation : INotifyPropertyChanged
    {
        #region Data
        private PointCollection _luminance;
        private PointCollection _red;
        private PointCollection _green;
        private PointCollection _blue;
        #endregion // Data

        #region Public Properties
        public PointCollection Luminance
        {
            get { return _luminance; }
            set
            {
                // There is no equality check, so assigning the same collection again still raises
                // the event.
                _luminance = value;
                // The string must match the property name exactly, or bindings to Luminance miss
                // the update.
                OnPropertyChanged("Luminance");
            }
        }

        public PointCollection Red
        {
            get { return _red; }
            set
            {
                _red = value;
                OnPropertyChanged("Red");
            }
        }

        public PointCollection Green
        {
            get { return _green; }
            set
            {
                _green = value;
                OnPropertyChanged("Green");
            }
        }

        public PointCollection Blue
        {
            get { return _blue; }
            set
            {
                _blue = value;
                OnPropertyChanged("Blue");
            }
        }
        #endregion // Public Properties

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion // INotifyPropertyChanged Members

        #region Private Methods
        /// <summary>
        /// When called without an argument, the compiler passes the calling member's name.
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // The event is null while no handler is attached, so it is invoked only when it has
            // subscribers.
            if (PropertyChanged != null)
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion // Private Methods
    }
}
