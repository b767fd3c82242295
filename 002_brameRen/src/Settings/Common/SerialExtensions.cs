using System.Linq;
using brameRen.Client.Common.UIServices;
using brameRen.Common.Core;
using brameRen.Common.Processing;

namespace brameRen.Settings.Common
{
    public static class SerialExtensions
    {
        /// <summary>
        /// True when a known camera (online or offline) with this serial is a multi-head unit; a
        /// multi-head camera reports its system serial as CameraSerial.
        /// </summary>
        public static bool IsMultiHead(this string serial)
        {
            var appCore = UIServicesContext.Current?.GetService<IAppCore>();
            return appCore != null && appCore.Cameras.Cast<brameRen.Common.Capturing.ICameraPropertyProvider>().Concat(appCore.OfflineCameras)
                .Any(c => c.CameraSerial == serial && c.CameraType == CameraType.MultiHead);
        }
    }
}
