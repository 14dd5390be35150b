public enum NetType
{
    NULL,
    SERVER,
    CLIENT
}

/// <summary>
/// API.curState：0 菜单，2 播放中
/// </summary>
public enum CurState
{
    CONFIG = 0,
    PLAY = 2
}

public enum State
{
    authority
}

/// <summary>
/// 视频类型：1 发布，2 全景（有分类），3 2D
/// </summary>
public enum VideoType
{
    Video2D = 3
}

/// <summary>
/// 视频详情中文件的类型：1 VR视频，10 2D视频，2 字幕
/// </summary>
public enum VideoFileType
{
    Subtile = 2
}
