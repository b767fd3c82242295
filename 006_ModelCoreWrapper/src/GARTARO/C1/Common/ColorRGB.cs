/*
 * Holds an immutable colour as three float channels, normally 0 to 1, built from a System.Drawing
 * colour by dividing each byte by 255, from three explicit values, or from one grey value. Helpers
 * derive new colours channel by channel: scaling, normalising to the brightest channel, or a grey
 * taken from the max, min or mean. Conversions multiply back by 255 to produce System.Drawing or
 * WPF colours. Formatting, hashing and equality all work on the raw float channels.
 */
using System;
using System.Drawing;

namespace GARTARO.C1.Common
{
	[Serializable]
	public partial struct ColorRGB : IFormattable
	{
		private readonly float r;
		private readonly float g;
		private readonly float b;

		/// <summary>
		/// Each byte is divided by 255.0, so 255 maps to 1.0 and 128 to about 0.502; the alpha byte
		/// is dropped.
		/// </summary>
		public ColorRGB(Color color)
			: this((float)(color.R / 255.0), (float)(color.G / 255.0), (float)(color.B / 255.0))
		{

		}

		
		public ColorRGB(float argR, float argG, float argB)
		{
			this.r = argR;
			this.g = argG;
			this.b = argB;
		}


		public ColorRGB(float grey)
			: this(grey, grey, grey)
		{
		}
		
		public float R 
		{
			get
			{
				return this.r;
			}
		}

		public float G
		{
			get
			{
				return this.g;
			}
		}

		public float B
		{
			get
			{
				return this.b;
			}
		}

		public float MaxChannel
		{
			get
			{
				return Math.Max(Math.Max(this.r, this.g), this.b);
			}
		}

		/// <summary>
		/// Scales every channel so the largest becomes 1, e.g. (0.2, 0.4, 0.1) becomes (0.5, 1,
		/// 0.25); an all-zero colour is returned as is so nothing is divided by zero.
		/// </summary>
		public ColorRGB Normalize()
		{
			float maxValue = MaxChannel;
			if (maxValue == 0)
			{
				return new ColorRGB(r, g, b);
			}
			var result = new ColorRGB((float)(r / maxValue), (float)(g / maxValue), (float)(b / maxValue));
			return result;
		}

		public ColorRGB Max()
		{
			float maxValue = MaxChannel;
			return new ColorRGB(maxValue, maxValue, maxValue);
		}

		public ColorRGB Min()
		{
			float minValue = Math.Min(Math.Min(r, g), b);
			return new ColorRGB(minValue, minValue, minValue);
		}

		public ColorRGB Average()
		{
			// The sum is taken in double before dividing by three, then narrowed back to float.
			float averageValue = (float)(((double)g + r + b) / 3.0);
			return new ColorRGB(averageValue, averageValue, averageValue);
		}

		public ColorRGB Multiply(float argMultiplier)
		{
			var result = new ColorRGB((float)(R * argMultiplier), 
				(float)(G * argMultiplier), (float)(B * argMultiplier));
			return result;
		}

		/// <summary>
		/// Each channel times 255 is truncated toward zero, so 0.999 gives 254; Color.FromArgb
		/// throws when a result falls outside 0 to 255, so channels must lie in 0..1 here.
		/// </summary>
		public Color ToColor()
		{
			return Color.FromArgb((int)(R * 255.0), (int)(G * 255.0), (int)(B * 255.0));
		}

		public System.Windows.Media.Color ToWPFColor()
		{
			// Unlike ToColor, out-of-range values are masked to the low byte instead of rejected,
			// so 1.5 gives 382 & 0xFF = 126.
			return System.Windows.Media.Color.FromRgb(
				(byte)(((int)(R * 255.0)) & 0xFF),
				(byte)(((int)(G * 255.0)) & 0xFF),
				(byte)(((int)(B * 255.0)) & 0xFF));
		}

		/// <summary>
		/// Normalises first, so the brightest channel maps to 255 unless the colour is black.
		/// </summary>
		public Color ToColorNormalized()
		{
			ColorRGB normalized = Normalize();
			return Color.FromArgb((int)(normalized.R * 255.0), (int)(normalized.G * 255.0), (int)(normalized.B * 255.0));
		}

		public System.Windows.Media.Color ToWPFColorNormalized()
		{
			ColorRGB normalized = this.Normalize();
			return System.Windows.Media.Color.FromRgb
				((byte)(((int)(normalized.R * 255.0)) & 0xFF),
				(byte)(((int)(normalized.G * 255.0)) & 0xFF),
				(byte)(((int)(normalized.B * 255.0)) & 0xFF));
		}

		/// <summary>
		/// Each channel is formatted with the caller's format and provider, e.g. "F2" with an
		/// invariant culture gives "(R:0.50; G:1.00; B:0.25)".
		/// </summary>
		public string ToString(string format, IFormatProvider formatProvider)
		{
			return string.Format(formatProvider, "(R:{0}; G:{1}; B:{2})", 
				R.ToString(format, formatProvider), 
				G.ToString(format, formatProvider), 
				B.ToString(format, formatProvider));
		}

		public string ToString(IFormatProvider formatProvider)
		{
			return this.ToString(string.Empty, formatProvider);
		}

		public string ToString(string format)
		{
			return this.ToString(format, null);
		}

		public override string ToString()
		{
			return this.ToString(string.Empty, null);
		}


		/// <summary>
		/// XOR of the channel hashes means colours whose channels are permutations of each other,
		/// such as (1,0,0) and (0,1,0), get the same hash.
		/// </summary>
		public override int GetHashCode()
		{
			return this.r.GetHashCode() ^ this.g.GetHashCode() ^ this.b.GetHashCode();
		}


		public bool Equals(ColorRGB rhs)
		{
			// Exact float comparison, so values that differ only by rounding are unequal.
			return this.r == rhs.r && this.g == rhs.g && this.b == rhs.b;
		}

		public static bool operator ==(ColorRGB lhs, ColorRGB rhs)
		{
			return lhs.Equals(rhs);
		}

		public static bool operator !=(ColorRGB lhs, ColorRGB rhs)
		{
			return !lhs.Equals(rhs);
		}
	}
}
