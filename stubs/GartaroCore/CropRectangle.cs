// Stand-in for the engine's crop rectangle (GARTARO.C1.Core; the engine framework is not served):
// a rectangle held by its centre and size, as the image code crops with it.
using System.Drawing;

namespace GARTARO.C1.Core
{
    public struct CropRectangle
    {
        public PointF Center { get; }
        public SizeF Size { get; }

        public CropRectangle(PointF center, SizeF size)
        {
            Center = center;
            Size = size;
        }

        public static CropRectangle FromRectangle(RectangleF r) =>
            new CropRectangle(new PointF(r.X + r.Width / 2, r.Y + r.Height / 2), r.Size);

        public float CenterX => Center.X;
        public float CenterY => Center.Y;
        public float Width => Size.Width;
        public float Height => Size.Height;
        public float Left => Center.X - Size.Width / 2;
        public float Top => Center.Y - Size.Height / 2;
        public bool IsEmpty => Size.Width <= 0 || Size.Height <= 0;
    }
}
