/*
 * Carries the image point of a requested white-balance measurement along with the routed event
 * being raised.
 */
using System.Windows;

namespace brameRen.Client.Shared.Controls.Zoomer
{
    public class RequestWhiteBalanceEventArgs : RoutedEventArgs
    {
        public RequestWhiteBalanceEventArgs(RoutedEvent eventToRaise, Point measurementPoint)
            : base(eventToRaise)
        {
            MeasurementPoint = measurementPoint;
        }

        public Point MeasurementPoint { get; private set; }
    }
}
