/*
 * Wraps an Android Java helper singleton fetched once in Awake. Calls are forwarded only if that
 * singleton was obtained. OnCompleteToCheckCountryCode passes a country code on to the event's
 * subscribers.
 */
using UnityEngine;
using DG.Tweening;
using System;

public class RALROVOPluginMgr : MonoBehaviour
{
	/// <summary>
	/// Starts with an empty delegate, so raising it with no subscribers does nothing.
	/// </summary>
	public event Action<string> onCompleteToCheckCountryCode = delegate {};

	AndroidJavaObject pluginSingleton;

	void Awake()
	{
		gameObject.name = "RALROVOPluginMgr";

		using (var plgCls = new AndroidJavaClass("com.evsatia.helper.UnityRALROVOHelper")) {
			this.pluginSingleton = plgCls.CallStatic<AndroidJavaObject>("getInstance");
		}
	}

	public void ShopDeveloperSiteGoogle(string link)
	{
		if (null != this.pluginSingleton) {
			this.pluginSingleton.Call("shopDeveloperSiteGoogle", link);
		}
	}

	public void CheckCountryCode()
	{
		if (null != this.pluginSingleton) {
			this.pluginSingleton.Call("checkCountryCode");
		}
	}

	public void OnCompleteToCheckCountryCode(string countryCode)
	{
		if (null != this.onCompleteToCheckCountryCode)
			this.onCompleteToCheckCountryCode(countryCode);
	}
}
