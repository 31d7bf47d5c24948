/*
 * Keeps named HttpClient components, each on its own child GameObject so it can be destroyed
 * alone. ResourceHttpClient returns the existing client or creates one, and ReleaseHttpClient
 * removes it from the dictionary and destroys its object. IsInternetConnection runs a Ping
 * coroutine and reports the result through a callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NetMgr : MonoBehaviour {
	public const string httpClientName = "HttpClient";

    private Dictionary<string, HttpClient> _httpClients = new Dictionary<string, HttpClient>();

    /// <summary>
    /// Dictionary.Add throws on a duplicate ID, so ResourceHttpClient is the call to use when the
    /// client may already exist.
    /// </summary>
    public HttpClient NewHttpClient(string clientID) {
        GameObject gameObject = new GameObject();
        gameObject.name = clientID;
        gameObject.transform.SetParent(transform);
        HttpClient httpClient = gameObject.AddComponent<HttpClient>();
        httpClient.SetClientID(clientID);
        _httpClients.Add(clientID, httpClient);
        return httpClient;
    }
    public HttpClient FindHttpClient(string clientID) {
        HttpClient httpClient = null;
        // TryGetValue leaves httpClient null when the ID is not registered.
        _httpClients.TryGetValue(clientID, out httpClient);
        return httpClient;
    }
    public HttpClient ResourceHttpClient(string clientID) {
        HttpClient httpClient = FindHttpClient(clientID);
        if(null == httpClient) {
            httpClient = NewHttpClient(clientID);
        }
        return httpClient;
    }
    public void ReleaseHttpClient(string clientID) {
        HttpClient httpClient = FindHttpClient(clientID);
        if(null != httpClient) {
            _httpClients.Remove(clientID);
            // Deactivated first because Destroy takes effect only at the end of the frame.
            httpClient.gameObject.SetActive(false);
            Destroy(httpClient.gameObject);
        }
    }
    //--------------------------------------------------------------------------------------//
    // 네트워크 연결
    //--------------------------------------------------------------------------------------//
    public void IsInternetConnection(System.Action<bool> callback) {
        StartCoroutine(CheckConnection(callback));
    }

    private IEnumerator CheckConnection(System.Action<bool> callback) {
        float beginTime = Time.unscaledTime;
        Ping ping = new Ping("8.8.8.8");
        // Polls every 0.2 seconds for at most 5 seconds of unscaled time, so a paused timeScale
        // does not stretch the wait.
        while (false == ping.isDone && 5.0f > Time.unscaledTime - beginTime) {
            yield return new WaitForSeconds(0.2f);
        }

        bool success = false;
        // A ping counts as a success only when it finished with a non-negative time; a timeout
        // counts as failure. The callback runs once either way, after DestroyPing frees the ping.
        if (ping.isDone && 0 <= ping.time) {
            success = true;
        }
        ping.DestroyPing();

        if (null != callback) {
            callback(success);
        }
    }
}
