/*
 * Event payload for camera notifications: each constructor fills one data object and sets Reason
 * to match. A handler should check Reason before reading CamData or ImgData, since the other one
 * is left null.
 */
using System;


namespace brameRen.Common.Capturing
{
    public class CameraEventArgs : EventArgs
    {
        public enum EventType
        {
            MissingImageId,
            ImageTaken
        }

        public enum UnitType
        {
            SingleHead,
            PhysicalRight,
            PhysicalLeft
        }

        /// <summary>
        /// Sets Reason to MissingImageId; ImgData is never assigned here and stays null.
        /// </summary>
        public CameraEventArgs( CameraData data)
        {
            CamData = data;
            Reason = EventType.MissingImageId;
        }

        /// <summary>
        /// Sets Reason to ImageTaken; CamData is never assigned here and stays null.
        /// </summary>
        public CameraEventArgs( ImageData data)
        {
            ImgData = data;
            Reason = EventType.ImageTaken;
        }

        public CameraData CamData { get; }
        public EventType Reason { get; }

        public ImageData ImgData { get; }

        public class CameraData
        {
            /// <summary>
            /// Readonly, so the unit type is fixed once the constructor runs.
            /// </summary>
            public readonly UnitType CameraType;

            public CameraData(UnitType camType)
            {
                CameraType = camType;
            }
        }

        public class ImageData
        {
            public ImageData(ICaptureImageProperties p, string name)
            {
                Properties = p;
                Name = name;
            }

            public ICaptureImageProperties Properties { get; }
            public string Name { get; }
        }
    }
}
