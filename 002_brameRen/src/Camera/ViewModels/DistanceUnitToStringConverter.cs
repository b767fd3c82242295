/*
 * Gives one-way WPF binding text for a DistanceUnits value by switching on the enum.
 */
#region Usings

using System;
using System.Globalization;
using System.Windows.Data;
using brameRen.Common.Contracts;

#endregion

namespace brameRen.Camera.ViewModels
{
	/// <summary>
	/// Turns a distance unit into its label. Unknown gets an empty label.
	/// </summary>
	public sealed class DistanceUnitToStringConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// The unboxing cast throws InvalidCastException unless value is a boxed DistanceUnits.
			switch ((DistanceUnits)(value))
			{
				case DistanceUnits.Unknown:
					return string.Empty;
				case DistanceUnits.Meters:
					return "m";
				case DistanceUnits.Miles:
					return "M";
			}

			// Any enum value without a case ends here, including undefined numeric values.
			throw new ArgumentOutOfRangeException();
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
