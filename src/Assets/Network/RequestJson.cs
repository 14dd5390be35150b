/*
 * Data classes for the JSON replies of several remote endpoints. They cover a content list, a
 * resource domain entry, an all-view list with categories, several video-list variants and their
 * item, detail, subtitle and text records. Classes marked [Serializable] with public fields suit
 * Unity's JsonUtility. VideoDataZ is the record PadNetWork scans by videoId when the pad asks for
 * a video.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class RequestJson
{
    public int code;
    public MData data;
    public string msg;
}

[Serializable]
public class MData
{
    /// <summary>
    /// Items of the reply, one MContent per video.
    /// </summary>
    public MContent[] content;
    public string select_id;
}

[Serializable]
public class MContent
{
    public int id;
    public string name;
    public string cover;
    /// <summary>
    /// Each video field below is a separate address string, and any of them may be absent in a
    /// given reply.
    /// </summary>
    public string video4K;

    public string videoTo2K;
    public string videoTo4K;
    public string videoView1080P;
    public string videoView480P;
    public string videoPlanet;
    
    /// <summary>
    /// One subtitle address per language code suffix.
    /// </summary>
    public string subtitleSC;
    public string subtitleTC;
    public string subtitleEN;
}

/// <summary>
/// Envelope with a code, a message and one ResDoMainData record.
/// </summary>
public class ResDoMainDataMessage
{
    public int code;
    public string message;
    public ResDoMainData data;
}

public class ResDoMainData
{
    public int id;
    public string cloudName;
    public string cloudUrl;
    /// <summary>
    /// Kept as an int, not a bool, matching the reply's numeric value.
    /// </summary>
    public int isDefault;
}

public class AllViewDataMessage
{
    public int code;
    public AllViewData data;
    public string message;
}

/// <summary>
/// One page of items in list, plus an int total.
/// </summary>
public class AllViewData
{
    public List<AllViewVideoData> list;
    public int total;
}

public class AllViewVideoData
{
    public string coverImg;
    public int duration;
    public int id;
    public string intro;
    public string title;
    public string videoPath;
}

public class AllViewVideoClassificationDataMessage
{
    public int code;
    /// <summary>
    /// Unlike AllViewDataMessage, data here is a plain array of categories.
    /// </summary>
    public AllViewVideoClassificationData[] data;
    public string message;
}

public class AllViewVideoClassificationData
{
    public int cid;
    public string nameCn;
    public string nameEn;
}

[Serializable]
public class VideoList
{
    /// <summary>
    /// VideoList and VideoList2 share the envelope shape and differ only in the item type of
    /// data.list: MList here, MList2 there.
    /// </summary>
    public int errCode;
    public string errMsg;
    public VData data;
    public long time;
}


[Serializable]
public class VideoList2
{
    public int errCode;
    public string errMsg;
    public VData2 data;
    public long time;
}

[Serializable]
public class VData
{
    public int pageTotal;
    public int size;

    /// <summary>
    /// Held as a long, like videoUid in MList.
    /// </summary>
    public long defVideoUid;
    public MList[] list;
}

[Serializable]
public class VData2
{
    public int pageTotal;
    public int size;

    public long defVideoUid;
    public MList2[] list;
}

[Serializable]
public class MList
{
    public string image;
    public string subtitleFile;
    public string title;
    public string videoUrl;
    public long videoUid;
    public string pubId;
    public string lang;
    public string channelId;
    public string desc;
    public string videoTsData;
    public string ratio;
    public int type;
    public string videoKey;
    public string groupId;

    /// <summary>
    /// Nested list of the same type, so one entry can carry related videos.
    /// </summary>
    public List<MList> otherVideos;
    public string localPath4K;

    public SubtitleURL subtitle;

    /// <summary>
    /// An engine texture object kept with the entry, not a plain text value.
    /// </summary>
    public Texture2D texture;
}

[Serializable]
public class MList2
{
    public string groupId;
    public string title;
    public string channelId;
    public string image;
    public string bigImage;
    public string subtitleFile;
    public string desc;
}

[Serializable]
public class SubtitleURL
{
    public string cn;
    public string tc;
    public string en;
}


/// <summary>
/// A flat list of DataItem under data, each pointing to one Screen2 and one VR2 record.
/// </summary>
public class VideoList3
{
    public int errCode;
    public string errMsg;
    public List<DataItem> data;
}

public class DataItem
{
    public string image;//代表主页缩略图
    public string smallImage;
    public string groupId;
    public string bigImage;
    public string subtitleFile;
    /// <summary>
    /// Int rank value kept as sent in the reply.
    /// </summary>
    public int rank;
    public Screen2 screen;
    public string title;
    public VR2 VR;
}

//字幕 影音
public class Screen2
{
    public string videoUrl;//支持预览的平面视频地址
    /// <summary>
    /// videoUid is a string here but a long in MList.
    /// </summary>
    public string videoUid;
    public string updateTime;
    public int type;
    public string md5;
}

//VR头盔
public class VR2
{
    /// <summary>
    /// Same fields as Screen2; a DataItem holds one of each, under screen and VR.
    /// </summary>
    public string videoUrl;
    public string videoUid;
    public string updateTime;
    public int type;
    public string md5;
}


[Serializable]
public class VideoListZ
{
    public int errCode;
    public string errMsg;
    public List<VideoDataZ> data;
}


[Serializable]
public class VideoDataZ
{
    public string image;
    public string pubName;
    public string previewUrl;
    public string pubLogoImg;
    public long pubTime;
    public string pubDesc;
    public string description;
    /// <summary>
    /// A long; PadNetWork compares it with the int video ID it receives.
    /// </summary>
    public long videoId;
    public string title;
    public long duration;
    public string coverImage;
    public string screenUrl;
    public string pubId;
    /// <summary>
    /// One entry per language or format variant of the video.
    /// </summary>
    public List<VideoDetailZ> videoDetailList;
    public string pubCoverImg;
    public int status;
}


[Serializable]
public class VideoPublisherTextZ
{
    /// <summary>
    /// Per-language publisher text, tagged by lang.
    /// </summary>
    public string pubDesc;
    public string pubName;
    public string lang;
}



[Serializable]
public class VideoTextZ
{
    /// <summary>
    /// Per-language title and description, tagged by lang.
    /// </summary>
    public string title;
    public string description;
    public string lang;
}

[Serializable]
public class VideoDetailZ
{
    /// <summary>
    /// One language variant: video address, ratio, subtitle address and format.
    /// </summary>
    public string videoUrl;
    public string ratio;
    public string subTitleUrl;
    public string format;
    public string lang;
    public string langName;
}

[Serializable]
public class VideoAudioAndSubTitleListItem
{
    /// <summary>
    /// Same shape as VideoDetailZ, with audioUrl in place of videoUrl and no ratio.
    /// </summary>
    public string audioUrl;
    public string subTitleUrl;
    public string format;
    public string lang;
    public string langName;
}
