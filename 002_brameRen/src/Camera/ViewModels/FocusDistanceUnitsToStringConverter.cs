/*
 * Gives the short label for the focus distance unit carried by a selection-list item, unwrapping
 * the item's Native value before switching on it.
 */
using brameRen.Common.Contracts;
using System;
using System.Globalization;
using System.Windows.Data;

namespace brameRen.Camera.ViewModels
{
    public class FocusDistanceUnitsToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The cast throws InvalidCastException unless value is a ProxyMenuItem; a Native value
            // that is not a FocusDistanceUnits skips the switch.
            if (((System.ComponentModel.CollectionViewExtensions.ProxyMenuItem) value).Native is FocusDistanceUnits focusDistanceUnits)
            {
                switch (focusDistanceUnits)
                {
                    case FocusDistanceUnits.Meters:
                        return "m";
                    case FocusDistanceUnits.Feet:
                        return "ft";
                    case FocusDistanceUnits.Steps:
                        return "st";
                }
            }

            // Reached for a non-unit Native value or a unit with no case.
            throw new ArgumentOutOfRangeException();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
