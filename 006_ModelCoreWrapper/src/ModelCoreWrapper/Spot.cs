/*
 * Immutable, serialisable spot with a radius, a position and an integer type code; Empty has zero
 * radius, origin position and type 0.
 */
using System;

namespace ModelCoreWrapper
{
	[Serializable]
	public class Spot
	{
		public static readonly Spot Empty = new Spot(0, ImmutablePoint.Empty, 0);

		public readonly float Radius;

		public readonly ImmutablePoint Position;

		public readonly int Type;

		public Spot(float argRadius, ImmutablePoint argPosition, int argType)
		{
			this.Radius = argRadius;
			this.Position = argPosition;
			this.Type = argType;
		}
	}
}
