//关于详细播放Message
public class VideoDetial
{
    /// <summary>
    /// Top-level reply with code, message and the video payload. All members here are
    /// auto-properties, so a serializer must bind properties; Unity's JsonUtility reads fields only
    /// and would leave them unset.
    /// </summary>
    public int code { get; set; }
    public VideoDetialData data { get; set; }
    public string message { get; set; }
}
/// <summary>
/// One category of a video: its cid and two name fields.
/// </summary>
public class VideoDetialClassifys
{
    public int cid  { get; set; }
    public string nameCn { get; set; }
    public string nameEn { get; set; }
}

/// <summary>
/// One file of a video, with bitrate, duration, path, language, resolution and type codes.
/// </summary>
public class VideoDetialFilesDetial
{
    public int bitrate { get; set; }
    public string dimension { get; set; }
    public int duration { get; set; }
    public string filePath { get; set; }
    public int language { get; set; }
    public int resolution { get; set; }
    public int type { get; set; }
    public int videoType { get; set; }

}

/// <summary>
/// Payload for one video: its metadata, classifys for its categories, files for its encodings, and
/// startTime and endTime as long values.
/// </summary>
public class VideoDetialData
{
    public int captions { get; set; }
    public string cintro { get; set; }
    public System.Collections.Generic.List<VideoDetialClassifys> classifys { get; set; }
    public string copyright { get; set; }
    public string coverImg { get; set; }
    public int duration { get; set; }
    public long endTime { get; set; }
    public System.Collections.Generic.List<VideoDetialFilesDetial> files { get; set; }
    public int id { get; set; }
    public string intro { get; set; }
    public int platform { get; set; }
    public int sounds { get; set; }
    public long startTime { get; set; }
    public System.Collections.Generic.List<string> tags { get; set; }
    public string title { get; set; }
    public string videoPath { get; set; }
}
