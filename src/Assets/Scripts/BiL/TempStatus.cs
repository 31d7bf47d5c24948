[System.Flags]
public enum TempStatus
{
    /// <summary>
    /// Combinable one-bit flags for alarm and popup status markers.
    /// </summary>
    eTempHasAlarmDaily = 1,
    eTempHasAlarmPromotionPack = 2,
    eTempOpenedResolutionPopup = 4
}
