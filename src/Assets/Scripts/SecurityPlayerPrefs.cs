/// <summary>
/// Stores typed values in PlayerPrefs under a name made by MD5-hashing the key with a salt, each
/// value encrypted by AES256 together with its own MD5 appended. Reads decrypt the entry, split off
/// the trailing hash and compare it with a fresh hash of the rest; a missing, short or mismatched
/// entry yields an empty string, and the typed getters then return their default. Setters turn
/// values into strings and getters parse them back.
/// </summary>
public class SecurityPlayerPrefs {
    static string _saltForKey;
    static int _hashLen;

    static SecurityPlayerPrefs() {
        // Must equal the length of the string GHelper.HashMD5 returns, because reads cut exactly
        // this many trailing characters off as the stored hash.
        _hashLen = 32;
        _saltForKey = AES256.Salt();
    }
    static void SetSecurityValue(string key, string value) {
        string salted = GHelper.HashMD5(key + _saltForKey);
        // Example: SetInt("gold", 42) stores AES256.Encrypt("42" + HashMD5("42")) under
        // HashMD5("gold" + salt).
        string hashed = AES256.Encrypt(value + GHelper.HashMD5(value));
        UnityEngine.PlayerPrefs.SetString(salted, hashed);
    }
    static string GetSecurityValue(string key) {
        string salted = GHelper.HashMD5(key + _saltForKey);
        string encryptVal = UnityEngine.PlayerPrefs.GetString(salted);
        if (string.IsNullOrEmpty(encryptVal)) {
            return string.Empty;
        }
        string decryptVal = AES256.Decrypt(encryptVal);
        if (_hashLen > decryptVal.Length) {
            return string.Empty;
        }
        // Example: a 34-character plaintext splits into a 2-character value and a 32-character
        // hash.
        string result = decryptVal.Substring(0, decryptVal.Length - _hashLen);
        string hashVal = decryptVal.Substring(result.Length);
        if (GHelper.HashMD5(result) != hashVal) {
            return string.Empty;
        }
        return result;
    }
    public static void DeleteKey(string key) {
        // Builds the same salted name as SetSecurityValue, so it removes the entry written for
        // this key.
        UnityEngine.PlayerPrefs.DeleteKey(GHelper.HashMD5(key + _saltForKey));
    }
    public static void DeleteAll() {
        // Clears every PlayerPrefs entry, including those not written through this class.
        UnityEngine.PlayerPrefs.DeleteAll();
    }
    public static void Save() {
        UnityEngine.PlayerPrefs.Save();
    }
    public static void SetInt(string key, int value) {
        SetSecurityValue(key, value.ToString());
    }
    public static void SetLong(string key, long value) {
        SetSecurityValue(key, value.ToString());
    }
    public static void SetFloat(string key, float value) {
        // ToString here and float.TryParse in GetFloat both use the current culture.
        SetSecurityValue(key, value.ToString());
    }
    public static void SetString(string key, string value) {
        SetSecurityValue(key, value);
    }
    public static void SetBool(string key, bool value) {
        SetSecurityValue(key, true == value ? "1" : "0");
    }
    public static int GetInt(string key, int defaultValue) {
        string temp = GetSecurityValue(key);
        if (string.IsNullOrEmpty(temp)) {
            return defaultValue;
        }
        int result = defaultValue;
        // TryParse sets result to 0 on failure, so the default has to be returned explicitly.
        if (!int.TryParse(temp, out result)) {
            return defaultValue;
        }
        return result;
    }
    public static long GetLong(string key, long defaultValue) {
        string temp = GetSecurityValue(key);
        if (string.IsNullOrEmpty(temp)) {
            return defaultValue;
        }
        long result = defaultValue;
        if (!long.TryParse(temp, out result)) {
            return defaultValue;
        }
        return result;
    }
    public static float GetFloat(string key, float defaultValue) {
        string temp = GetSecurityValue(key);
        if (string.IsNullOrEmpty(temp)) {
            return defaultValue;
        }
        float result = defaultValue;
        if (!float.TryParse(temp, out result)) {
            return defaultValue;
        }
        return result;
    }
    public static string GetString(string key, string defaultValue) {
        string temp = GetSecurityValue(key);
        // A stored empty string reads back as empty, so it also returns defaultValue.
        if (string.IsNullOrEmpty(temp)) {
            return defaultValue;
        }
        return temp;
    }
    public static bool GetBool(string key, bool defaultValue) {
        string temp = GetSecurityValue(key);
        if (string.IsNullOrEmpty(temp)) {
            return defaultValue;
        }
        // Any stored text other than "0" reads as true.
        return "0" == temp ? false : true;
    }
}
