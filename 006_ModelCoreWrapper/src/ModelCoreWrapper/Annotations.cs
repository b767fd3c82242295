/*
 * Managed holders for drawing annotations: freehand lines with a colour, a width and WPF points,
 * and text notes with a colour, an anchor point, text and font settings. Annotations groups both
 * kinds in two lists, and each class has a FromNative factory that passes a native pointer to a
 * constructor taking that pointer.
 */
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows;

namespace ModelCoreWrapper
{
	public partial class AnnotationsLine
	{

		#region Public Variabels
		public Color Color = new Color();
		public float Width = new float();

		List<Point> m_points;

		public List<Point> Points
		{
			get {  return m_points; }
			set { m_points = value; }
		}
		#endregion

		#region Constructor

		/// <summary>
		/// Points are copied into a fresh list, so later changes to argPoints do not affect this
		/// line; a null argPoints makes AddRange throw.
		/// </summary>
		public AnnotationsLine(Color argColor, float argWidth, List<Point> argPoints)
		{
			this.Color = argColor;
			this.Width = argWidth;
			Points = new List<Point>();
			Points.AddRange(argPoints);
		}

		/// <summary>
		/// Leaves Points null and Color at the all-zero default; only Width is set.
		/// </summary>
		public AnnotationsLine()
		{
			this.Width = 3;
		}

		#endregion

		#region Public Methods

		unsafe public static AnnotationsLine FromNative(GARTARO.ModelCore.Annotations.Line* nativeAnnotationsLine)
		{
			return new AnnotationsLine(nativeAnnotationsLine);
		}

		#endregion
	}

	public partial class AnnotationsNote
	{
		#region Public Variabels
		public Color Color = new Color();
		public Point Anchor = new Point();
		public string Text;
		public string FontName;
		public int FontSize = 0;
		#endregion

		#region Constructor

		public AnnotationsNote(Color argColor, Point argAnchor, string argText, string argFontName, int argFontSize)
		{
			this.Color = argColor;
			this.Anchor = argAnchor;
			this.Text = argText;
			this.FontName = argFontName;
			this.FontSize = argFontSize;
		}

		#endregion

		#region Public Methods

		unsafe public static AnnotationsNote FromNative(GARTARO.ModelCore.Annotations.Note* nativeAnnotationsNote)
		{
			return new AnnotationsNote(nativeAnnotationsNote);
		}

		#endregion

	}

	public partial class Annotations
	{
		#region Private Variables
		private int version = new int();
		#endregion

		#region Public Variabels
		public List<AnnotationsLine> Lines;
		public List<AnnotationsNote> Notes;
		#endregion

		#region Constructor

		/// <summary>
		/// Starts at version 1 with two empty lists, so Lines and Notes are non-null unless a
		/// caller replaces them.
		/// </summary>
		public Annotations()
		{
			version = 1;
			Lines = new List<AnnotationsLine>();
			Notes = new List<AnnotationsNote>();
		}

		#endregion

		#region Public Methods

		unsafe public static Annotations FromNative(GARTARO.ModelCore.Annotations* nativeAnnotations)
		{
			return new Annotations(nativeAnnotations);

		}

		#endregion
	}
}
