/*
 * Immutable float point with conversions to and from System.Drawing PointF and WPF Point; Empty is
 * the origin.
 */
using System;
using System.Drawing;
using System.Windows;

namespace ModelCoreWrapper
{
	[Serializable]
	public struct ImmutablePoint
	{
		public static readonly ImmutablePoint Empty;

		public readonly float X;

		public readonly float Y;

		public ImmutablePoint(float argX, float argY)
		{
			this.X = argX;
			this.Y = argY;
		}

		public ImmutablePoint(PointF argPoint)
			: this(argPoint.X, argPoint.Y)
		{
		}

		/// <summary>
		/// WPF coordinates are doubles and are narrowed to float here; ToWpfPoint widens them back
		/// without restoring lost digits.
		/// </summary>
		public ImmutablePoint(System.Windows.Point argPoint)
			: this((float)argPoint.X, (float)argPoint.Y)
		{
		}

		public PointF ToPointF()
		{
			return new PointF(X, Y);
		}

		public System.Windows.Point ToWpfPoint()
		{
			return new System.Windows.Point(X, Y);
		}
	}
}
