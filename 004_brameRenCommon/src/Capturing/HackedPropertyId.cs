/*
 * Internal identifiers for hacked properties, covering calibration, capture, HDMI preview, serial
 * link, restore and network setup, messages, storage and focus peaking.
 */
namespace brameRen.Common.Capturing
{
    internal enum HackedPropertyId
    {
        /// <summary>
        /// Only this member has an explicit value, and each later member is the previous one plus
        /// one. Blank lines do not reset the count, so CaptureEnabled is 2 and SerialDeviceType is
        /// 16, and inserting or reordering members shifts every value after it.
        /// </summary>
        BlackCalibrationMode = 0,
        BlackCalibrationKind,
        CaptureEnabled,
        CanEnterLiveView,
        LeafShutterMaintenanceWarning,
        LeafShutterMaintenanceLimit,
        HdmiLayout,
        HdmiEnableLiveView,
        HdmiEnableOverlay,
        HdmiTransparancy,
        HdmiPreviewTime,
        HdmiPreviewOrientation,
        HdmiPreviewSize,
        CaptureSetupLocalStorage,
        CaptureSetupHostStorage,
        AntiflickeringEs,

        SerialDeviceType,
        SerialLinkMode,
        DjiPositioningMode,

        LowPowerMode,
        RestoreWhiteBalance,
        RestoreNetworkSetup,
        RestoreToDefaults,
        Profile,
        SettingsSaveRestore,
        FormatXqdCard,
        NetStatticSetup,
        NetIpAddress,
        NetAddressMask,
        NetGateway,
        NetDhcpEnebled,
        NetDhcpAddress,
        NetStatusAndActions,
        NetBonjourStatus,
        NetEnableBonjour,
        NetEnableBonkourOnRestart,
        CameraMessage,
        CamreaMessageAcknowledge,
        SystemTime,
        StorageCapacity,

        Enable10G,
        CapturePreviewSize,
        FocusPeaking,
        FocusPeakingThreshold,
    }
}
