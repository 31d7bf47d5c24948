// Stand-in for OnePF.Options and the store name constants: the billing set-up the game passes to OpenIAB.init.
using System.Collections.Generic;

namespace OnePF
{
    public enum OptionsVerifyMode
    {
        VERIFY_EVERYTHING,
        VERIFY_SKIP,
        VERIFY_ONLY_KNOWN
    }

    public class Options
    {
        public Dictionary<string, string> storeKeys = new Dictionary<string, string>();
        public OptionsVerifyMode verifyMode = OptionsVerifyMode.VERIFY_EVERYTHING;
        public bool checkInventory;
        public string[] prefferedStoreNames = new string[0];
    }

    public static class OpenIAB_Android
    {
        public const string STORE_GOOGLE = "com.google.play";
    }

    public static class OpenIAB_iOS
    {
        public const string STORE = "appstore";
    }
}
