using System.Drawing;

namespace brameRen.Client.Shared.Controls.Zoomer
{
    /// <summary>
    /// Plain event data rather than routed. Both rectangles use System.Drawing integer coordinates,
    /// unlike the WPF Point in the routed zoom events.
    /// </summary>
    public class RequestZoomedImageArgs
    {
        public RequestZoomedImageArgs(Rectangle sourceRect, Rectangle destinationRect)
        {
            SourceRect = sourceRect;
            DestinationRect = destinationRect;
        }
                
        /// <summary>
        /// Rectangle of original image describing a region from which: <see cref="DestinationRect"/> will be drawn into.
        /// </summary>
        public Rectangle SourceRect { get; private set; }
        /// <summary>
        /// Rectangle which is bound by adjacent destination points, represents image zoomed way in. 
        /// </summary>
        public Rectangle DestinationRect { get; private set; }
    }
}
