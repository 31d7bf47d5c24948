/// <summary>
/// Gives the same draws as MT19937.Range and shares its generator and state.
/// </summary>
public static class MT19937DropItem
{
    public static int Range(int min, int max)
    {
        return MT19937.Range(min, max);
    }
}
