/*
 * One form POST with callback lists. Call PostForm first, add handlers with OnComplete, OnError
 * and OnFinish, then run Send as a coroutine. When it finishes, either the complete or the error
 * handlers run, then the finish handlers, then the WWW is disposed.
 */
using System;
using System.Collections;
using UnityEngine;

public class HttpRequest
{
    string _url;
    WWWForm _form;
    Action<WWW, HttpRequest> _onComplete = delegate { };
    Action<WWW, HttpRequest> _onError = delegate { };
    Action<WWW, HttpRequest> _onFinish = delegate { };

    public void PostForm(string url, WWWForm form)
    {
        _url = url;
        _form = form;
    }

    public void OnComplete(Action<WWW, HttpRequest> callback)
    {
        _onComplete += callback;
    }

    public void OnError(Action<WWW, HttpRequest> callback)
    {
        _onError += callback;
    }

    public void OnFinish(Action<WWW, HttpRequest> callback)
    {
        _onFinish += callback;
    }

    public IEnumerator Send()
    {
        WWW www = new WWW(_url, _form);
        yield return www;

        // An empty error string counts as success.
        if (string.IsNullOrEmpty(www.error))
        {
            _onComplete(www, this);
        }
        else
        {
            _onError(www, this);
        }
        // Finish handlers run after either outcome, just before disposal, so no handler should
        // keep the WWW object.
        _onFinish(www, this);
        www.Dispose();
    }
}
