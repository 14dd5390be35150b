using System.IO;
using System.Linq;
using Xunit;
using static PlayerScene;

public class CatalogTests
{
    [Fact]
    public void J1_start_loads_the_catalog_into_the_menu()
    {
        using var scene = new PlayerScene(options: o => o.res = ServerUrl("page").Replace("127.0.0.1", "localhost") + "res/");
        Directory.CreateDirectory(Path.Combine(scene.Data, "Temp"));
        File.WriteAllText(Path.Combine(scene.Data, "Temp", "old.part"), "x");
        scene.Loaded();

        Assert.Equal(scene.Url + "res/", API.Instance.resDoMainPath);
        Assert.Equal(11, API.allVideoData.data.Count);
        Assert.Equal(1, MenuManager.Instance.curVideoClassID);
        Assert.Equal("1/2", MenuManager.Instance.pageTipText.text);
        Assert.StartsWith("澳門塔", Item(0).title.text);
        var unityData = Path.Combine(scene.Data, "UnityData");
        Assert.True(File.Exists(Path.Combine(unityData, "data.txt")));
        Assert.Equal(Enumerable.Range(101, 9).Select(i => "c" + i + ".png"),
            Directory.GetFiles(unityData, "*.png").Select(Path.GetFileName).OrderBy(n => n));
        Assert.Empty(Directory.GetFiles(Path.Combine(scene.Data, "Temp")));
        Assert.True(Until(() => Item(0).thumbnail.texture != null));
    }

    [Fact]
    public void J1_a_list_answer_with_an_error_code_shows_the_tip()
    {
        using var scene = new PlayerScene(pageParameter: "abc");
        Assert.True(Until(() => UIManager.Instance.Canvas.GetComponentInChildren<TipPanel>() != null));
        Assert.Equal("獲取視頻失敗", UIManager.Instance.Canvas.GetComponentInChildren<TipPanel>().title.text);
        Assert.Null(API.allVideoData);
    }
}
