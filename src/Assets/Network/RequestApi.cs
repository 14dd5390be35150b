/*
 * Wraps a UnityWebRequest GET in a coroutine that reports the outcome through a callback. It also
 * has a helper that steps another enumerator and keeps each yielded value in a shared field.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

public class RequestApi
{
    public object result;
    public IEnumerator GetRequest(string url, Dictionary<string, string> paramDic, Dictionary<string, string> headerDic, Action<bool, string> actionResult)
    {
        // Keys and values are appended as given, joined by '&'; for {a:1, b:2} the result is
        // url?a=1&b=2. An empty dictionary still adds a bare '?'.
        if (paramDic != null)
        {
            url = url + "?";
            for (int i = 0; i < paramDic.Count; i++)
            {
                if ((i + 1) == paramDic.Count)
                {
                    url = url + paramDic.ElementAt(i).Key + "=" + paramDic.ElementAt(i).Value;
                }
                else
                {
                    url = url + paramDic.ElementAt(i).Key + "=" + paramDic.ElementAt(i).Value + "&";
                }
            }
        }
        UnityWebRequest www = UnityWebRequest.Get(url);
        if (headerDic != null)
        {
            foreach (KeyValuePair<string, string> header in headerDic)
            {
                www.SetRequestHeader(header.Key, header.Value);
            }
        }
        yield return www.SendWebRequest();

        string req = "";
        if (!www.isNetworkError && !www.isHttpError)
        {
            req = www.downloadHandler.text;
        }
        else
        {
            req = www.error;
        }
        if (actionResult != null)
        {
            // The first argument is true on failure, and the text is then the error message
            // instead of the response body.
            actionResult(www.isNetworkError || www.isHttpError, req);
        }
        www.Dispose();
    }

    /// <summary>
    /// Steps target by hand and copies each Current into result before yielding it, so result holds
    /// the latest value.
    /// </summary>
    public IEnumerator GetResult(IEnumerator target)
    {
        while (target.MoveNext())
        {
            result = target.Current;
            yield return result;
        }
    }
}
