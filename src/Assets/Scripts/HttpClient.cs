/*
 * Stores a client ID and runs each request's Send enumerator as a coroutine on this component.
 */
using UnityEngine;

public class HttpClient : MonoBehaviour
{
    public string clientID { get; private set; }

    public void SetClientID(string thatClientID)
    {
        clientID = thatClientID;
    }

    public void Request(HttpRequest request)
    {
        StartCoroutine(request.Send());
    }
}
