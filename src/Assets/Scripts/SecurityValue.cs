/// <summary>
/// Keeps a long or int only as its XOR with a per-instance random key, which SetValue reshuffles on
/// each write so the field never holds the plain value; GetValue XORs again to recover it.
/// SecurityValue's tests round-trip values through new instances and return false at the first
/// mismatch.
/// </summary>
public class SecurityLong {
    long encrypted;
    long key;

    public SecurityLong() {
        encrypted = 0;
        ulong a = (ulong)MT19937.Range(int.MinValue, int.MaxValue);
        ulong b = (ulong)MT19937.Range(int.MinValue, int.MaxValue);
        key = (long)((a << 32) | (b));
    }

    public void SetValue(long v) {
        // The key shifts left by its own low three bits (0 to 7) and then mixes in v; whatever key
        // results, encrypted ^ key gives v back.
        key = key << (int)(key & 7);
        key ^= (v << ((int)(key & 7) & 63));
        encrypted = v ^ key;
    }
    public long GetValue() {
        return encrypted ^ key;
    }
}


public class SecurityInt {
    int encrypted;
    int key;

    public SecurityInt() {
        encrypted = 0;
        uint a = (uint)MT19937.Range((int)short.MinValue, (int)short.MaxValue);
        uint b = (uint)MT19937.Range((int)short.MinValue, (int)short.MaxValue);
        key = (int)((a << 16) | (b));
    }

    public void SetValue(int v) {
        key = key << (int)(key & 7);
        key ^= (v << ((int)(key & 7) & 31));
        encrypted = v ^ key;
    }
    public int GetValue() {
        return encrypted ^ key;
    }
}


public static class SecurityValue {
	public static bool TestLongCode(int iterCount) {
		for (int i = 0; i < iterCount; i++) {
			SecurityLong sl = new SecurityLong();
			// Tests the loop counter values 0 to iterCount - 1, while TestIntCode draws random
			// ints.
			long pureV = i;
			sl.SetValue(pureV);
			long pureValue = sl.GetValue();
			if (pureV != pureValue) {
				return false;
			}
		}
		return true;
	}

	public static bool TestIntCode(int iterCount) {
		for (int i = 0; i < iterCount; i++) {
			SecurityInt si = new SecurityInt();
			int pureV = MT19937.Range(int.MinValue, int.MaxValue);
			si.SetValue(pureV);
			int pureValue = si.GetValue();
			if (pureV != pureValue) {
				return false;
			}
		}
		return true;
	}
}
