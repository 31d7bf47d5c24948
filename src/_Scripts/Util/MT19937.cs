/*
 * A Mersenne Twister generator shared by the whole process. It is seeded once, on first use, from
 * the tick count and the clock, and a lock serializes every draw. The integer Range is half-open,
 * and the float Range is closed at both ends.
 */
using System;

public static class MT19937
{
    const int N = 624;
    const int M = 397;
    static readonly uint[] _mt = new uint[N];
    static int _mti = N + 1;
    static readonly object _lock = new object();

    static MT19937()
    {
        Init((uint)Environment.TickCount ^ (uint)DateTime.UtcNow.Ticks);
    }

    static void Init(uint seed)
    {
        _mt[0] = seed;
        for (_mti = 1; _mti < N; _mti++)
        {
            // Standard MT19937 seeding recurrence; it also leaves _mti at N, so the first draw
            // regenerates the state.
            _mt[_mti] = unchecked(1812433253u * (_mt[_mti - 1] ^ (_mt[_mti - 1] >> 30)) + (uint)_mti);
        }
    }

    static uint NextUInt()
    {
        lock (_lock)
        {
            // Regenerates all 624 words each time the batch is used up, wrapping indexes around
            // the end of the array.
            if (_mti >= N)
            {
                int kk;
                uint y;
                for (kk = 0; kk < N - M; kk++)
                {
                    y = (_mt[kk] & 0x80000000u) | (_mt[kk + 1] & 0x7fffffffu);
                    _mt[kk] = _mt[kk + M] ^ (y >> 1) ^ ((y & 1u) * 0x9908b0dfu);
                }
                for (; kk < N - 1; kk++)
                {
                    y = (_mt[kk] & 0x80000000u) | (_mt[kk + 1] & 0x7fffffffu);
                    _mt[kk] = _mt[kk + (M - N)] ^ (y >> 1) ^ ((y & 1u) * 0x9908b0dfu);
                }
                y = (_mt[N - 1] & 0x80000000u) | (_mt[0] & 0x7fffffffu);
                _mt[N - 1] = _mt[M - 1] ^ (y >> 1) ^ ((y & 1u) * 0x9908b0dfu);
                _mti = 0;
            }
            uint r = _mt[_mti++];
            r ^= r >> 11;
            r ^= (r << 7) & 0x9d2c5680u;
            r ^= (r << 15) & 0xefc60000u;
            r ^= r >> 18;
            return r;
        }
    }

    public static int Range(int min, int max)
    {
        if (max <= min)
        {
            return min;
        }
        long span = (long)max - min;
        // Scales the 32-bit draw into [0, span) by multiply and shift; span 10 with a draw of
        // 0x80000000 gives 5.
        return (int)(min + (long)((ulong)NextUInt() * (ulong)span >> 32));
    }

    public static float Range(float min, float max)
    {
        // Dividing by 2^32 - 1 makes max reachable, so Range(-1f, 1f) can return exactly 1.
        return min + (float)(NextUInt() / 4294967295.0) * (max - min);
    }
}
