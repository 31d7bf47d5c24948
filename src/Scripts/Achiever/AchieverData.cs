/*
 * Serializable achievement progress whose dataState stores AchieverStatus bits, checked by
 * HasState.
 */
using System;

[Serializable]
public class AchieverData
{
    public string achieverID;
    public long curValue;
    public int dataState;

    public bool HasState(AchieverStatus state)
    {
        return 0 != (dataState & (int)state);
    }
}
