/*
 * Enumerations for device settings and operating modes, where every enum has a -1 member (Null, or
 * None in DeviceTypes and WirelessSensorIDs) that stands apart from the real choices numbered
 * upward from 0.
 */
namespace DraroRio
{
    #region Basic Enums

    /// <summary>
    /// Null at -1 keeps an unknown state apart from False at 0.
    /// </summary>
    public enum TriBool
    {
        Null = -1,
        False = 0,
        True = 1
    }

    public enum FileSource
    {
        Null = -1,
        ConfigProgram = 0,
        RaptorMenu = 1,
        COTA = 2
    }

    #endregion

    #region Settings Enums

    /// <summary>
    /// Values are ordinal indices 0 to 7, not pixel sizes, so casting Res640 to int gives 3, not
    /// 640.
    /// </summary>
    public enum ImageResolution
    {
        Null = -1,
        Res80 = 0,
        Res160 = 1,
        Res320 = 2,
        Res640 = 3,
        Res800 = 4,
        Res1024 = 5,
        Res1280 = 6,
        Res1600 = 7
    }

    /// <summary>
    /// The -1 member here is None rather than Null, and the device values run from 0 to 10 with no
    /// gaps.
    /// </summary>
    public enum DeviceTypes
    {
        None                    = -1,
        Remote_Cam              = 0,
        RemoteTrigger_Cam       = 1,
        UndercoverEye_Cam       = 2,
        RemoteStream            = 3,
        RemoteStream_Covert     = 4,
        RemoteStream_Alarm      = 5,
        RemoteStream_Trap       = 6,
        RemoteMonitor           = 7,
        RemoteMonitor_CH4       = 8,
        RemoteMonitor_Weather   = 9,
        RemoteMonitor_Water     = 10
    }

    public enum EmailFmt
    {
        Null = -1,
        PlainText = 0,
        HTML = 1
    }

    /// <summary>
    /// None at 0 is a real choice, distinct from the unset Null at -1, and TriggerEmailType,
    /// DvrVideoDurationMode and WifiSecurityMode follow the same pattern.
    /// </summary>
    public enum StatEmail
    {
        Null = -1,
        None = 0,
        Daily = 1,
        Weekly = 2
    }

    #endregion

    #region Operation Enums

    public enum TriggerMode
    {
        Null = -1,
        SensorEvent = 0,
        TimeLapse = 1
    }

    public enum TriggerEmailType
    {
        Null = -1,
        None = 0,
        TextOnly = 1,
        AttachImage = 2
    }

    public enum ActiveSchedule
    {
        Null = -1,
        TwentyFourHour = 0,
        DayOnly = 1,
        NightOnly = 2,
        Scheduler = 3
    }

    public enum TrigCamDisable
    {
        Null = -1,
        EnableBoth = 0,
        DisableTriggerOnly = 1,
        DisableCameraOnly = 2,
        DisableBoth = 3
    }

    public enum CotaUpdateCycle
    {
        Null = -1,
        Disabled = 0,
        Daily = 1,
        Hourly = 2,
        TenMinutes = 3,
        OneMinute = 4
    }

    /// <summary>
    /// Values run from the longest interval, Weekly at 0, to the shortest, Minute at 3.
    /// </summary>
    public enum TLMode
    {
        Null = -1,
        Weekly = 0,
        Daily = 1, 
        Hourly = 2,
        Minute = 3
    }

    public enum DvrVideoDurationMode
    {
        Null = -1,
        None = 0,
        Continuous = 1,
        Fixed = 2
    }

    public enum DvrVideoFormat
    {
        Null = -1,
        QVGA = 0,
        D1 = 1
    }

    public enum WifiSecurityMode
    {
        Null = -1,
        None = 0,
        WEP64 = 1,
        WEP128 = 2,
        WPA = 3,
        WPA2 = 4
    }

    /// <summary>
    /// All takes 0, and sensors A to D take 1 to 4, so C has the value 3.
    /// </summary>
    public enum WirelessSensorIDs
    {
        None = -1,
        All = 0,
        A = 1,
        B = 2,
        C = 3,
        D = 4
    }

    #endregion
}
