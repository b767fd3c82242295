// Stand-in for the camera SDK P1.CaptureCore (device SDK, can't be had): property ids of the
// simulated cameras and of capture objects. The group, name, type and values of each camera
// property are in SimulatedCamera.BuildProperties.
namespace P1.CaptureCore
{
    public enum EnumCameraPropertyId : uint
    {
        Aperture = 0x1001, ISO, Shutter, Exposure_Shutter_Speed, Exposure_Bias, Exposure_Program, AE_Order,
        Shutter_Mode, White_Balance_Mode, Custom_White_Balance, Image_Compression, Orientation_Mode,
        Capture_Count, Camera_Name, Camera_Firmware, Manufacturer, Lens_Name, Lens_Serial, Lens_Firmware,
        Lens_Production_Date, Lens_Focal_Length, Aperture_Counter, Shutter_Serial, Shutter_Exposures_Counter,
        Focus_Distance, Focus_Drive_Distance_Target, Focus_Encoder, Focus_Drive_Encoder_Target,
        Image_Typical_Size, Min_Capture_Interval, Gps_Receiver, Gps_Baud_Rate, Gps_Enabled,
    }

    public enum EnumIxdeVikCameraPropertyId : uint
    {
        IXB_HW_APERTURE_OPENING_MIN = 85000001, IXB_HW_APERTURE_OPENING_MAX, Exposure_ISO_Min, Exposure_ISO_Max,
        Exposure_Shutter_Speed_Min, Exposure_Shutter_Speed_Max, FMC_Ground_Speed, FMC_GSD, Black_Calibration_Mode,
        Black_Calibration_Kind, Capture_Enabled, Can_Enter_Live_View, Leaf_Shutter_Maintenance_Warning,
        Leaf_Shutter_Maintenance_Limit, Hdmi_Layout, Hdmi_Enable_Live_View, Hdmi_Enable_Overlay, Hdmi_Transparency,
        Hdmi_Preview_Time, Hdmi_Preview_Orientation, Hdmi_Preview_Size, Capture_Setup_Local_Storage,
        Capture_Setup_Host_Storage, Anti_Flickering, Serial_Device_Type, Serial_Link_Mode, Dji_Positioning_Mode,
        Low_Power_Mode, Restore_White_Balance, Restore_Network_Setup, Restore_To_Defaults, Profile,
        Settings_Save_Restore, Format_Xqd_Card, Net_Static_Setup, Net_Ip_Address, Net_Address_Mask, Net_Gateway,
        Net_Dhcp_Enabled, Net_Dhcp_Address, Net_Status_And_Actions, Net_Bonjour_Status, Net_Enable_Bonjour,
        Net_Enable_Bonjour_On_Restart, Camera_Message, Camera_Message_Acknowledge, System_Time, Storage_Capacity,
        Enable_10G, Capture_Preview_Size, Focus_Peaking, Focus_Peaking_Threshold, Host_Low_Resources,

        /// <summary>FMC mode of IXM models (values EnumFmcMode).</summary>
        FMC_Mode = 85393663,
        /// <summary>FMC mode of the other models (values EnumFmcMode).</summary>
        IXB_FMC_MODE = 85328078,
    }

    public enum EnumFmcMode { Off = 0, Manual = 1, Gps = 2 }

    /// <summary>Property ids of capture and live-view objects (ICaptureObject.GetProperty).</summary>
    public static class CaptureObjectProperty
    {
        /// <summary>Size of the sensor area (GetValueArea).</summary>
        public const uint imgSourceArea = 19857506;
        /// <summary>0, 90, 180 or 270 (GetValueEnum).</summary>
        public const uint imgOrientation = 19857514;
        /// <summary>Live view: the crop the frame shows, in sensor pixels (GetValueRect).</summary>
        public const uint imgRequestedCrop = 19857520;
        /// <summary>The image rectangle (GetValueRect).</summary>
        public const uint imgDimensions = 19857522;
        /// <summary>Flight-plan line number and number in line (GetValueUInt32); only on captures that had flight-plan data.</summary>
        public const uint imgLineNumber = 19857530;
        public const uint imgNumberInLine = 19857531;
    }
}
