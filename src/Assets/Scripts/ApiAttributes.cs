/*
 * Builds request parameter and header dictionaries with fixed values; each call returns a new
 * dictionary that the caller is free to change.
 */
using System.Collections.Generic;
using RequestParams = System.Collections.Generic.Dictionary<string, string>;

public class ApiAttributes
{
    public static RequestParams SetParams()
    {
        RequestParams requestParams = new RequestParams();
        // Requests page 1 with up to 1000 items.
        requestParams.Add("channelId", "recom");
        requestParams.Add("pgInd", "1");
        requestParams.Add("pgLen", "1000");
        requestParams.Add("timing", "0");
        return requestParams;
    }

    public static RequestParams SetParamsByPageIndex(int pgInd)
    {
        RequestParams requestParams = new RequestParams();
        // Same channel and timing, but with the given page index and ten items per page.
        requestParams.Add("channelId", "recom");
        requestParams.Add("pgInd", pgInd.ToString());
        requestParams.Add("pgLen", "10");
        requestParams.Add("timing", "0");
        return requestParams;
    }

    public static RequestParams SetHeaders()
    {
        RequestParams requestParams = new RequestParams();
        // Header values sent with requests, including app, token, device and platform fields.
        requestParams.Add("appId", "YOUR_APP_ID");
        requestParams.Add("lang", "cn");
        requestParams.Add("token", "YOUR_TOKEN");
        requestParams.Add("version", "1.0.0");
        requestParams.Add("deviceId", "11111111");
        requestParams.Add("platform", "android");
        return requestParams;
    }
}
