// Stand-in for the device side of the Android plugins: records Java calls; the country-code and ad helpers answer through UnitySendMessage.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Record keeps each Java call passed to it in calls and in the log. checkCountryCode answers
    /// with countryCode (COUNTRY_CODE, or US when that is unset). Ad init changes the receiver
    /// name, and showRewardVideo reports a closed video with "1". Each answer reaches the named
    /// object later, through ServiceRunner.
    /// </summary>
    public static class AndroidPlugins
    {
        public const string countryHelperClass = "com.evsatia.helper.UnityRALROVOHelper";
        public const string adHelperClass = "com.evsatia.helper.UnityAdHelper";
        public static string countryCode = EnvOr("COUNTRY_CODE", "US");
        public static readonly List<string> calls = new List<string>();
        static string _adReceiver = "AdMgr";

        static string EnvOr(string name, string fallback)
        {
            string value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(value) ? fallback : value;
        }

        internal static void Record(string className, string methodName, object[] args)
        {
            string call = className + "." + methodName + "(" + string.Join(", ", args ?? new object[0]) + ")";
            calls.Add(call);
            Debug.Log("Android: " + call);
        }

        internal static void Answer(string className, string methodName, object[] args)
        {
            if (className == countryHelperClass && methodName == "checkCountryCode")
            {
                UnitySendMessage("RALROVOPluginMgr", "OnCompleteToCheckCountryCode", countryCode);
            }
            else if (className == adHelperClass)
            {
                AnswerAd(methodName, args);
            }
        }

        static void AnswerAd(string methodName, object[] args)
        {
            if (methodName == "init" && args != null && args.Length > 0)
            {
                _adReceiver = args[0]?.ToString() ?? _adReceiver;
            }
            else if (methodName == "showRewardVideo")
            {
                UnitySendMessage(_adReceiver, "OnRewardVideoClosed", "1");
            }
        }

        public static void UnitySendMessage(string objectName, string methodName, string message)
        {
            ServiceRunner.Later(() =>
            {
                GameObject target = GameObject.Find(objectName);
                if (target == null)
                {
                    Debug.LogWarning("UnitySendMessage: object " + objectName + " not found");
                    return;
                }
                target.SendMessage(methodName, message);
            });
        }
    }
}
