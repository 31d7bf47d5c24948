/// <summary>
/// Shared separator sets for splitting strings and a few global values; FLOAT_EMPTY is a writable
/// static that starts at 0.
/// </summary>
public static class GCVs
{
    public static readonly char[] SEP_COMMA_SPACE_TAB = { ',', ' ', '\t' };
    public static readonly char[] SEP_COMMA_SPACE_DOT = { ',', ' ', '.' };
    public static float FLOAT_EMPTY;
    public const int NOTIID_WHEN_STAMINA_IS_FULL = 1;
    public static readonly int[] obbVersions = { 1 };
}
