using System.Collections.Generic;
using System;

namespace brameRen.Common.Core
{
    /// <summary>The saving backlog and how it rates against the configured thresholds.</summary>
    public struct SavingStatusInfo
    {
        public SavingStatusInfo(SavingToCaptureRate rate, decimal pendingCount)
        {
            Rate = rate;
            Delta = pendingCount;
        }

        public SavingToCaptureRate Rate { get; }

        /// <summary>Captures taken but neither saved nor failed.</summary>
        public decimal Delta { get; }
    }

    public class CaptureTimerErrorEventArgs : EventArgs
    {
        public enum Reason { Disconnected, HardwareError, HardwareSystemReadyTimeout, HardwareMepTimeout }

        public CaptureTimerErrorEventArgs(Reason reason) => ErrorReason = reason;

        public CaptureTimerErrorEventArgs(string cameraName, string cameraSerial, Reason reason) : this(reason)
        {
            CameraName = cameraName;
            CameraSerial = cameraSerial;
        }

        public Reason ErrorReason { get; }
        public string CameraName { get; }
        public string CameraSerial { get; }
    }

    public class LeafShutterMaintenanceEventArgs : EventArgs
    {
        public enum EventType { Warning, Limit }

        public class CameraData
        {
            public CameraData(string name, string serial, uint counter, uint limit)
            {
                Name = name;
                Serial = serial;
                Counter = counter;
                Limit = limit;
            }

            public string Name { get; }
            public string Serial { get; }
            public uint Counter { get; }
            public uint Limit { get; }
        }

        public LeafShutterMaintenanceEventArgs(IEnumerable<CameraData> cameras, EventType type)
        {
            Cameras = cameras;
            Type = type;
        }

        public IEnumerable<CameraData> Cameras { get; }
        public EventType Type { get; }
    }

    public class GenericErrorEventArgs : EventArgs
    {
        public GenericErrorEventArgs(string title, string message)
        {
            Title = title;
            Message = message;
        }

        public string Title { get; }
        public string Message { get; }
    }

    /// <summary>Tells recipe ids and multi-head system serials from camera serials.</summary>
    public static class SerialNumberAnalyzer
    {
        /// <summary>Prefix of the ids ProcessingRecipe gives its recipes.</summary>
        public const string RecipePrefix = "Recipe-";

        public static bool IsRecipeSerial(string serial) => serial != null && serial.StartsWith(RecipePrefix, StringComparison.Ordinal);

        /// <summary>A head of a multi-head unit reports the unit's system serial; a single head reports none.</summary>
        public static bool IsMultiHead(string systemSerial) => !string.IsNullOrEmpty(systemSerial);
    }
}
