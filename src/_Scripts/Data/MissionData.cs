/*
 * Mission definitions and saved mission state, plus bit-flag helpers for int status fields. MSUtil
 * treats a status as a mask of MissionStatus flags, and the saved daily and attendance records
 * keep that mask as a plain int.
 */
using System;
using System.Collections.Generic;

public static class MSUtil
{
    /// <summary>
    /// Any nonzero AND counts as set, so a flag spanning several bits is reported present when even
    /// one of its bits is on.
    /// </summary>
    public static bool Has(this int status, MissionStatus flag)
    {
        return (0 != (status & (int)(flag)));
    }

    /// <summary>
    /// Inc and Rem return a new mask and leave the caller's value unchanged; assign the result
    /// back, for example status = status.Inc(flag).
    /// </summary>
    public static int Inc(this int status, MissionStatus flag)
    {
        return (status | ((int)(flag)));
    }

    public static int Rem(this int status, MissionStatus flag)
    {
        return (status & (~((int)(flag))));
    }
}


[Serializable]
public class MissionData
{
    public int missionID;
    public string nameKey;
    public GameEnums missionType;
    public GameEnums recvType;
    public string[] args;
    public List<ItemIDQty> rewards = new List<ItemIDQty>();
}

[Serializable]
public class ItemIDQty
{
    public int itemID;
    public SecurityInt qty = new SecurityInt();
}

[Serializable]
public class MissionDailyData
{
    public int missionID;
    public string nameKey;
    public GameEnums missionType;
    public GameEnums recvType;
    public string[] args;
    public short grade;
    public List<string> rewards = new List<string>();
}

[Serializable]
public class SavedDailyMission
{
    public int missionID;
    public long currentValue;
    public long targetValue;
    public int status; // MissionStatus
    public Dictionary<int, string> properties = new Dictionary<int, string>();
}

[Serializable]
public class SavedAttendanceMission
{
    public long timeSection;
    public int day;
    public int status;
}


[Serializable]
public class DailyAttendance
{
    public int day;
    public short grade;
    public int rewardID;
    public int rewardQty;
}


// 아직 보상을 exchange 하지 않았으나 완료했다는 의미.
[Serializable]
public class CompleteMission
{
    public int missionID;
}
