/*
 * Data shapes for a user-information reply: UserMessageData holds an error code, an error message
 * and AllData, which wraps the user's fields and a time string.
 */
using System;

[Serializable]
public class UserData
{
    public string token;
    public string nickName;
    public string mobile;
    public string email;
    public string status;                         //黑心账户状态 ： 黑心账户： 停止使用状态
    public string level;
    public string headIcon;
    public string payExpireDate;
    public string levelType;
    public string msg;                            //黑心账户的消息 （滚动消息 ， 后台给他返回的）
    public string msgType;
    public string buyType;
}

public class AllData
{
    //返回的具体内容
    public UserData userData;
    //Time
    public string time;
}

[Serializable]
public class UserMessageData
{
    public string errCode;
    public string errMsg;
    public AllData data;
}
