// Stand-in for the camera SDK P1.CaptureCore (device SDK, can't be had): a simulated camera.
namespace P1.CaptureCore
{
    public interface ICamera
    {
    }
}
