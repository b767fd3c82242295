/*
 * Immutable, serialisable point made of an integer Id and float coordinates, compared by value on
 * all three fields.
 */
using System;
using System.Drawing;

namespace ModelCoreWrapper
{
	[Serializable]
	public class CorrespondingPoint
	{
		public static readonly CorrespondingPoint Empty = new CorrespondingPoint(0, 0, 0);

		public readonly int Id;

		public readonly float X;

		public readonly float Y;

		public CorrespondingPoint(int argId, float argX, float argY)
		{
			this.X = argX;
			this.Y = argY;
			this.Id = argId;
		}

		/// <summary>
		/// Doubles are narrowed to float, so precision beyond float is lost.
		/// </summary>
		public CorrespondingPoint(int argId, double argX, double argY)
			:
			this(argId, (float)argX, (float)argY)
		{
		}

		public PointF ToPointF()
		{
			return new PointF(X, Y);
		}

		public override bool Equals(object o)
		{
			if (o == null)
			{
				return false;
			}
			var p = o as CorrespondingPoint;
			if (p == null)
			{
				return false;
			}
			return p.Id == Id && p.X == X && p.Y == Y;
		}

		/// <summary>
		/// Two nulls are equal, a single null is unequal to anything, and otherwise Equals decides.
		/// </summary>
		public static bool operator ==(CorrespondingPoint a, CorrespondingPoint b)
		{
			if (!ReferenceEquals(a, null) && !(ReferenceEquals(b, null)))
			{
				return a.Equals(b);
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(CorrespondingPoint a, CorrespondingPoint b)
		{
			return !(a == b);
		}

		public override int GetHashCode()
		{
			// Accumulates field hashes by multiplying by 31; an int's hash is its own value, so Id
			// 2 starts the chain at 529.
			var result = this.Id.GetHashCode() + 527;
			result = this.X.GetHashCode() + result * 31;
			return (this.Y.GetHashCode() + result * 31);
		}
	}
}
