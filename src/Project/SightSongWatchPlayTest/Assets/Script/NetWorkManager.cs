/*
 * Singleton holding the shared network state. This covers whether this instance runs as server or
 * client, the server address, and dictionaries keyed by player or object id that the TCP logic and
 * DynamicBase read and update. NetProtocol lists the message type codes.
 */
using System.Collections.Generic;
using UnityEngine;

using org.ace;

//网络初始化类
public class NetWorkManager : Singleton<NetWorkManager>
{
    public PlayerInfoData selfInfo;//对于每个客户端 私有的对象 可以不用在服务器端保存

    public int GetDynamicID()
    {
        // Pre-decrements from -1, so the first id handed out is -2, then -3, and ids stay
        // negative.
        return --dynamicID;
    }
    public int connectedPlayerMaxNum = 1;
    /// <summary>
    /// DynamicBase, EffectObj and the TCP logic check this value to decide which side sends,
    /// broadcasts or applies changes.
    /// </summary>
    public NetType curNetType = NetType.SERVER;
    public string serverIP = "10.10.21.164";

    public Dictionary<UserToken, int> tokenToId = new Dictionary<UserToken, int>();//只有服务器有
    public Dictionary<UserToken, int> offlinePlayerUserToken = new Dictionary<UserToken, int>();
    public Dictionary<int, int> offlinePlayerTNetSync = new Dictionary<int, int>();
    public Dictionary<int, PlayerInfoData> playersInfo = new Dictionary<int, PlayerInfoData>();
    public Dictionary<int, int> playerModelAndUserID = new Dictionary<int, int>();

    /// <summary>
    /// Registry of live networked objects by netId; DynamicBase.destroySelf removes entries from
    /// it.
    /// </summary>
    public Dictionary<int, DynamicBase> dynamicBase = new Dictionary<int, DynamicBase>();

    public Dictionary<int, int> playersScore = new Dictionary<int, int>();
    public Dictionary<int, List<int>> playersInRanges = new Dictionary<int, List<int>>();
    public Dictionary<int, TwoIntData> voteAndBeVotePlayersInfo = new Dictionary<int, TwoIntData>();
    public Dictionary<int, int> beVotePlayersScoreInfo = new Dictionary<int, int>();
    public Dictionary<int, int> takeFishGunPlayer = new Dictionary<int, int>();

    int dynamicID = -1;
}

/// <summary>
/// Message type codes passed as the first argument to Write and Brocast and matched against
/// SocketModel.type on receipt.
/// </summary>
public class NetProtocol
{
    public const int OFFLINE = 1;

    public const int CONNECT = 2;

    public const int SYNC = 3;

    public const int RESTART = 4;
}
