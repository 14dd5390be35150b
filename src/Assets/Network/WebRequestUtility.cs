/*
 * Runs HTTP requests as coroutines on this singleton, so their callbacks come back on the main
 * thread. GET goes through RequestApi, whose error flag is turned into a null result. POST sends
 * param as form fields and disposes of the request before the callback runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;

/// <summary>
/// 网络请求：回调返回内容，网络或HTTP错误时返回null
/// </summary>
public class WebRequestUtility : Singleton<WebRequestUtility>
{
    public void Get(string url, Dictionary<string, string> param, Action<string> callback)
    {
        StartCoroutine(new RequestApi().GetRequest(url, param, null, (bool isError, string result) => callback(isError ? null : result)));
    }

    public void Post(string url, Dictionary<string, string> param, Action<string> callback)
    {
        StartCoroutine(PostRequest(url, param, callback));
    }

    IEnumerator PostRequest(string url, Dictionary<string, string> param, Action<string> callback)
    {
        UnityWebRequest www = UnityWebRequest.Post(url, param);
        yield return www.SendWebRequest();
        string result = www.isNetworkError || www.isHttpError ? null : www.downloadHandler.text;
        www.Dispose();
        callback(result);
    }
}
