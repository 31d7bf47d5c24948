/// <summary>
/// Flag values for tutorial progress: training underway, and finished.
/// </summary>
[System.Flags]
public enum TutorStatus
{
    eTutorTraining = 1,
    eTutorFinish = 2
}
