/*
 * Immutable rectangle stored as a centre point plus width and height. Left, Top, Right and Bottom
 * are derived by stepping half the size away from the centre. FromRectangle converts from the
 * top-left-based RectangleF form, and equality and hashing use the four stored fields.
 */
using System;
using System.Drawing;

namespace ModelCoreWrapper
{
	[Serializable]
	public partial struct CropRectangle
	{
		public readonly float CenterX;
		public readonly float CenterY;
		public readonly float Height;
		public readonly float Width;

		/// <summary>
		/// Default value with all four fields zero, so IsEmpty is true for it.
		/// </summary>
		public static readonly CropRectangle Empty;

		public CropRectangle(PointF center, SizeF size) : this(center.X, center.Y, size.Width, size.Height)
		{
		}

		public CropRectangle(float argCenterX, float argCenterY, float argWidth, float argHeight)
		{
			this.CenterX = argCenterX;
			this.CenterY = argCenterY;
			this.Height = argHeight;
			this.Width = argWidth;
		}

		public bool IsEmpty
		{
			get
			{
				// Any side of 1 or less counts as empty, so a 1 by 5 rectangle is empty too.
				return Width <= 1 || Height <= 1;
			}
		}

		public SizeF Size
		{
			get
			{
				return new SizeF(Width, Height);
			}
		}

		public PointF Center
		{
			get
			{
				return new PointF(CenterX, CenterY);
			}
		}

		public float Left
		{
			get
			{
				// With centre 100 and width 40, Left is 80 and Right is 120; Top and Bottom follow
				// the same rule on Y.
				return (float)(CenterX - Width * 0.5);
			}
		}

		public float Top
		{
			get
			{
				return (float)(CenterY - Height * 0.5);
			}
		}

		public float Right
		{
			get
			{
				return (float)(Width * 0.5 + CenterX);
			}
		}

		public float Bottom
		{
			get
			{
				return (float)(Height * 0.5 + CenterY);
			}
		}

		/// <summary>
		/// The argument is cast to CropRectangle, so passing any other value type throws
		/// InvalidCastException.
		/// </summary>
		public bool Equals(ValueType b)
		{
			return (this.CenterX == ((CropRectangle)b).CenterX && this.CenterY == ((CropRectangle)b).CenterY && this.Width == ((CropRectangle)b).Width && this.Height == ((CropRectangle)b).Height);
		}

		public static bool operator ==(CropRectangle a, CropRectangle b)
		{
			if (!ReferenceEquals(a, null) && !ReferenceEquals(b, null))
			{
				return a.Equals(b);
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(CropRectangle a, CropRectangle b)
		{
			return !(a == b);
		}

		public override int GetHashCode()
		{
			var result = this.CenterX.GetHashCode() + 527;
			result = this.CenterY.GetHashCode() + result * 31;
			result = this.Width.GetHashCode() + result * 31;
			return (this.Height.GetHashCode() + result * 31);
		}

		public override string ToString()
		{
			// The R format prints each float so that it round-trips exactly.
			return string.Format("(X:{0:R}; Y:{1:R}; Width:{2:R}; Height:{3:R})", this.CenterX,
				this.CenterY, this.Width, this.Height);
		}

		public static CropRectangle FromRectangle(RectangleF rc)
		{
			CropRectangle result;
			var cy = rc.Height * 0.5;
			var cx = rc.Width * 0.5;
			// A RectangleF at (10, 20) sized 40 by 60 gives centre (30, 50) with the same size.
			result = new CropRectangle((float)(rc.X + cx), (float)(rc.Y + cy), rc.Width, rc.Height);
			return result;
		}
	}
}
