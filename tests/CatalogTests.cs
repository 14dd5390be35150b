using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Xunit;
using static PlayerScene;

public class CatalogTests
{
    [Fact]
    public void Start_loads_the_catalog_into_the_menu()
    {
        // res uses localhost so that it differs from the cloudUrl the slow listener returns, and
        // the first assert can show that the fetched domain, not this option, became
        // resDoMainPath.
        using var scene = new PlayerScene(options: o => o.res = ServerUrl("page").Replace("127.0.0.1", "localhost") + "res/");
        Directory.CreateDirectory(Path.Combine(scene.Data, "Temp"));
        File.WriteAllText(Path.Combine(scene.Data, "Temp", "old.part"), "x");
        // the resource domain answers after the list would have
        using var slow = new HttpListener();
        slow.Prefixes.Add("http://127.0.0.1:18189/");
        slow.Start();
        slow.BeginGetContext(r =>
        {
            var c = slow.EndGetContext(r);
            Thread.Sleep(1000);
            c.Response.Close(Encoding.UTF8.GetBytes("{\"data\":{\"cloudUrl\":\"" + scene.Url + "res/\"}}"), false);
        }, null);
        File.WriteAllText(Path.Combine(scene.Data, "resDomain.txt"), "http://127.0.0.1:18189/\n");
        scene.Loaded();

        Assert.Equal(scene.Url + "res/", API.Instance.resDoMainPath);
        Assert.Equal(scene.Url + "res/c101.png", API.allVideoData.data[0].image);
        Assert.Equal(11, API.allVideoData.data.Count);
        Assert.Equal(1, MenuManager.Instance.curVideoClassID);
        Assert.Equal("1/2", MenuManager.Instance.pageTipText.text);
        Assert.StartsWith("澳門塔", Item(0).title.text);
        var unityData = Path.Combine(scene.Data, "UnityData");
        Assert.True(File.Exists(Path.Combine(unityData, "data.txt")));
        // Range(101, 9) gives c101.png to c109.png, so nine covers are cached although the list
        // holds 11 videos.
        Assert.Equal(Enumerable.Range(101, 9).Select(i => "c" + i + ".png"),
            Directory.GetFiles(unityData, "*.png").Select(Path.GetFileName).OrderBy(n => n));
        Assert.Empty(Directory.GetFiles(Path.Combine(scene.Data, "Temp")));
        Assert.True(Until(() => Item(0).thumbnail.texture != null));
    }

    /// <summary>A cached list (UnityData/data.txt) of one video, 101, whose cover is cached too.</summary>
    static void Cache101(PlayerScene scene)
    {
        string unityData = Path.Combine(scene.Data, "UnityData");
        Directory.CreateDirectory(unityData);
        File.WriteAllText(Path.Combine(unityData, "c101.png"), "cached");
        File.WriteAllText(Path.Combine(unityData, "data.txt"),
            "{\"errCode\":0,\"data\":[{\"videoId\":101,\"title\":\"澳門塔\",\"image\":\"" + scene.Url + "res/c101.png\",\"videoDetailList\":[{}]}]}");
    }

    [Fact]
    public void An_empty_list_falls_back_to_the_cached_list_and_keeps_its_files()
    {
        using var scene = new PlayerScene(pageParameter: "2");
        Cache101(scene);
        scene.Loaded();
        Assert.Equal(101, Assert.Single(API.allVideoData.data).videoId);
        Assert.Equal("cached", File.ReadAllText(Path.Combine(scene.Data, "UnityData", "c101.png")));
    }

    [Fact]
    public void Without_the_server_the_cached_list_loads_and_with_no_cache_the_menu_empties()
    {
        using var scene = new PlayerScene().Loaded();
        Cache101(scene);
        File.WriteAllText(Path.Combine(scene.Data, "domain.txt"), "http://127.0.0.1:1/\n");
        Do("toggle MainCanvas/MenuPanel/Types/Type3");
        Assert.True(Until(() => API.allVideoData.data.Count == 1 && !Item(1).gameObject.activeSelf));
        Assert.Equal("澳門塔", Item(0).title.text);

        File.Delete(Path.Combine(scene.Data, "UnityData", "data.txt"));
        Do("toggle MainCanvas/MenuPanel/Types/Type1");
        Assert.True(Until(() => !Item(0).gameObject.activeSelf));
    }

    [Fact]
    public void A_list_answer_with_an_error_code_shows_the_tip()
    {
        using var scene = new PlayerScene(pageParameter: "abc");
        Assert.True(Until(() => UIManager.Instance.Canvas.GetComponentInChildren<TipPanel>() != null));
        Assert.Equal("獲取視頻失敗", UIManager.Instance.Canvas.GetComponentInChildren<TipPanel>().title.text);
        Assert.Null(API.allVideoData);
    }
}
