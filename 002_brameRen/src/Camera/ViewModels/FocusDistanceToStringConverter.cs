/*
 * Formats a focus distance for display, turning two reserved uint sentinel values into marker
 * strings and passing every other number through as plain text.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace brameRen.Camera.ViewModels
{
    public class FocusDistanceToStringConverter : IValueConverter
    {
        readonly double _diveIsMovingId = uint.MaxValue - 1.0;
        readonly double _unknownDrivePositionId = uint.MaxValue;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var doubleValue = (double)value;

            // An Epsilon tolerance makes these checks exact matches: only 4294967294 gives "<>"
            // and only 4294967295 gives "?".
            if (Math.Abs(doubleValue - _diveIsMovingId) < double.Epsilon)
            {
                return "<>";
            }

            if (Math.Abs(doubleValue - _unknownDrivePositionId) < double.Epsilon)
            {
                return "?";
            }

            return doubleValue.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
