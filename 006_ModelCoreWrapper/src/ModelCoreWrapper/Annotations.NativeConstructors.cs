using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace ModelCoreWrapper
{
	// Native layouts: Annotations (56 bytes) = version, lines vector at +8, notes vector at +32;
	// Line (32 bytes) = ARGB colour, width, vector of float points at +8;
	// Note (88 bytes) = ARGB colour, anchor at +4, text at +16, font name at +48, font size at +80.
	public partial class AnnotationsLine
	{
		internal static Color ColorFromArgb(uint argb) => Color.FromArgb((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb);

		internal unsafe AnnotationsLine(GARTARO.ModelCore.Annotations.Line* argLine)
		{
			byte* p = (byte*)argLine;
			Color = ColorFromArgb(*(uint*)p);
			Width = *(float*)(p + 4);
			Points = new List<Point>();
			for (float* q = *(float**)(p + 8); q < *(float**)(p + 16); q += 2)
				Points.Add(new Point(q[0], q[1]));
		}
	}

	public partial class AnnotationsNote
	{
		internal unsafe AnnotationsNote(GARTARO.ModelCore.Annotations.Note* argNote)
		{
			byte* p = (byte*)argNote;
			Color = AnnotationsLine.ColorFromArgb(*(uint*)p);
			Anchor = new Point(*(float*)(p + 4), *(float*)(p + 8));
			Text = StringInteropHelper.NativeStringToManagedString((std.StdString*)(p + 16));
			FontName = StringInteropHelper.NativeStringToManagedString((std.StdString*)(p + 48));
			FontSize = *(int*)(p + 80);
		}
	}

	public partial class Annotations
	{
		internal unsafe Annotations(GARTARO.ModelCore.Annotations* argAnnotations) : this()
		{
			byte* p = (byte*)argAnnotations;
			version = *(int*)p;
			for (ulong i = 0; i < (ulong)(*(long*)(p + 16) - *(long*)(p + 8)) / 32; i++)
				Lines.Add(new AnnotationsLine(Module1.GetLineAt((std.NativeRecord36*)(p + 8), i)));
			for (ulong i = 0; i < (ulong)(*(long*)(p + 40) - *(long*)(p + 32)) / 88; i++)
				Notes.Add(new AnnotationsNote(Module1.GetNoteAt((std.NativeRecord37*)(p + 32), i)));
		}
	}
}
