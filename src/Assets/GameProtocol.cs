/// <summary>
/// Holds the integer command codes both ends of the socket protocol use; a message pairs a type
/// with one of these commands, and both sides must agree on every value. NULL, -999, marks an
/// absent command or payload, as in the close event the server queues, and CONNECT_CONNECTED tags
/// the event queued when a client connects. Codes are grouped by feature with gaps between groups,
/// and a new code must not reuse a number already listed.
/// </summary>
public class GameProtocol
{
    public const int NULL = -999;
    #region 联机服务器层
    public const int CONNECT_CONNECTED = -1;//用于平台Platform发送连接成功消息 , 对应对应Target

    #endregion

    #region 其它Command命令应该定义在这里
    /// <summary>
    /// Command values are matched after the type is checked, so the same number under a different
    /// type, such as PadNetWork's plain 1, 2, 3, 5 and 6, means something different.
    /// </summary>
    public const int SYNC_SETRULES = 0;
    public const int SYNC_STARTGAME = 1;
    public const int SYNC_ADDPLAYER = 2;
    public const int SYNC_PLAYERPOS = 3;
    /// <summary>
    /// Also used for the headset rotation stream, paired with type 4.
    /// </summary>
    public const int SYNC_TRASFORM = 4;

    public const int SYNC_PLAYERSTATE = 5;
    public const int SYNC_OUTINITPOSCHECK = 6;
    public const int SYNC_ININITPOSCHECK = 7;

    public const int SYNC_CREATEDYNAMIC = 8;
    public const int SYNC_DYNAMICSTATE = 9;
    public const int SYNC_DESTROY = 10;

    /// <summary>
    /// The next code is 15, so 12 to 14 are not assigned here.
    /// </summary>
    public const int SYNC_BOOM = 11;

    //20200212 新增
    public const int SYNC_PLAYERHOLD = 15;
    public const int SYNC_PLAYERRELEASE = 16;
    /// <summary>
    /// 17 is not assigned.
    /// </summary>
    public const int SYNC_PLAYERHANDSTATE = 18;
    public const int SYNC_PLAYERFACESTATE = 19;
    public const int SYNC_CHANGEWEAPON = 20;
    public const int SYNC_GAMEPLAY = 21;
    public const int SYNC_GAMEOVER = 22;
    public const int SYNC_COUNTDOWN = 23;
    public const int SYNC_GAMEMODELSYNC = 24;
    public const int SYNC_PLAYERDIE = 25;
    public const int SYNC_VOTE_SELECT = 26;
    public const int SYNC_CHANGEWEAPONSTATE = 27;
    public const int SYNC_SHARKBEATTACK = 28;
    public const int SYNC_SHOWSHARK = 29;
    public const int SYNC_TAKEGUNSHOWSHARK = 30;
    public const int SYNC_FISHBULLETSITCKY = 31;

    //Play
    public const int SYNC_OPENPANEL = 80;
    public const int SYNC_CLOSEPANEL = 81;
    public const int SYNC_RECORD = 82;
    public const int SYNC_CHANGETOOUTDOOR = 83;//玩家小于阈值，直接强制回外面

    //20200227 新增
    public const int SYNC_ALLINROOM = 93;
    public const int SYNC_REDUCESCORE = 94;
    public const int SYNC_ALLPLAYERSCORE = 95;
    public const int SYNC_PLAYER_STARTBREATHE = 96;
    public const int SYNC_PLAYER_BREATHE = 97;
    public const int SYNC_PLAYER_ENDBREATHE = 98;
    public const int SYNC_CAMRIGFACETIP = 99;
    //20200228新增
    public const int SYNC_PLAYERTOUCHBOLT = 100;//玩家触碰螺丝
    public const int SYNC_PLAYERTAKEFISHGUN = 101;//玩家获取大炮
    //------------------ 
    public const int SYNC_OPENINITPLAYERSELECTEPROMOPT = 899;
    public const int SYNC_OPENINITPLAYERPOSPROMOPT = 900;

    public const int SYNC_OPENROOM = 901;
    public const int SYNC_CLOSEROOM = 902;
    public const int SYNC_OPENTOAFTERROOMDOOR = 903;
    public const int SYNC_CLOSETOBEFOREROOMDOOR = 904;
    public const int SYNC_REONLINESYNCGAMESTATE = 905;
    public const int SYNC_CREATEPLAYER = 906;
    public const int SYNC_SELECTEPLAYER = 907;
    public const int SYNC_WAITFOROFFLINEPLAYERONINIT = 914;
    public const int SYNC_WAITFOROFFLINEPLAYERONSKYBOX = 915;
    public const int SYNC_ROOMBALCKCHECK = 916;
    public const int SYNC_TIMESCALE = 917;
    public const int SYNC_GAMESTATESYNC = 918;
    public const int SYNC_SHOWFISHGUN = 919;

    #endregion
}
