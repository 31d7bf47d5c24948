/// <summary>
/// Labels the action the automatic hero controller is currently performing.
/// </summary>
public enum HeroAIStatus
{
    AINone = 0,
    AIMove,
    AIFire,
    AIReload,
    AISwap,
    AIKick,
}
