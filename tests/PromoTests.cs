/*
 * Drives the promotion buttons and the texture download helper through the shared Play scene.
 * Promote puts a single entry with id 7 under promotion key 1 and sends its click handler into
 * clicks, so tests can count clicks and read GMGSDK.GMGSDK.promotionLog, whose entries pair key
 * and id as in "1:7". Get and Shown find scene objects by name, and Shown turns the shown texture
 * into PNG bytes. Each test calls Start, calls it again after changing the game count or editor
 * mode, and waits for downloads before checking.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using GMGSDK;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PromoTests : Play
{
    /// <summary>
    /// Records every texture delivered to it; on decides whether it counts as active, and again
    /// runs after each delivery so a test can register it again from inside a callback.
    /// </summary>
    class Req : IDownTexture
    {
        public bool on = true;
        public List<Texture2D> got = new List<Texture2D>();
        public System.Action again;
        public bool IsActive() { return on; }
        public void TextureComplete(string url, Texture2D t) { got.Add(t); again?.Invoke(); }
    }

    readonly List<int> clicks = new List<int>();
    List<string> log => GMGSDK.GMGSDK.promotionLog;

    void Promote(string url)
    {
        // Only key 1's list is replaced, and the same url serves as both icon and detail image, so
        // a single download can feed both.
        GMGSDK.GMGSDK.promotions[1] = new List<GameShowData> { new GameShowData { id = 7, icon = url, img = url, title = "Other", clickEvt = clicks.Add } };
    }

    T Get<T>(string name) => GameScene.Descendants(scene.root).First(o => o.name == name).GetComponent<T>();
    /// <summary>
    /// A RawImage without a texture gives null here instead of throwing, which is how the cache
    /// test checks that the detail image stayed empty.
    /// </summary>
    byte[] Shown(string name) => ((Texture2D)Get<RawImage>(name).texture)?.EncodeToPNG();

    [Fact]
    public void FromTheEleventhGameTheButtonsShowThePromotionAndCallItsHandler()
    {
        Directory.CreateDirectory(dataPath);
        // The checks compare raw bytes, so any two-byte content works as the image.
        File.WriteAllBytes(Path.Combine(dataPath, "a.png"), new byte[] { 1, 2 });
        Promote("file://" + Path.Combine(dataPath, "a.png"));
        Start();
        // At the default game count the promotion stays off and both buttons are inactive; setting
        // the count to 11 and starting again turns them on.
        Assert.False(Get<LTAdButton>("PromoIcon").gameObject.activeSelf || Get<LTAdButton>("PromoMore").gameObject.activeSelf);

        scene.data.m_GameTimes = 11;
        Start();
        scene.Wait(0.2f);
        Assert.Equal(new byte[] { 1, 2 }, Shown("PromoIconBtn"));
        Assert.Equal("Other", Get<Text>("PromoTitle").text);
        Assert.Equal(new[] { "1:7" }, log);
        Assert.True(scene.Click("PromoIconBtn"));

        GameObject detail = scene.ui.GetPanel(LTAdDetailUI.NAME);
        // Without internet the More button only shows the tip and leaves the detail panel closed.
        PaymentManager.instance.paymentSdk.isHaveInternet = false;
        scene.Click("PromoMoreBtn");
        Assert.Equal("请检查网络连接！", scene.ui.textTip.text);
        Assert.False(detail.activeSelf);

        PaymentManager.instance.paymentSdk.isHaveInternet = true;
        // RankUI is opened at 3 before the detail panel, so the z check shows where the detail
        // panel lands relative to an open panel.
        scene.data.ShowPanel("RankUI", 3);
        scene.Click("PromoMoreBtn");
        scene.Wait(0.2f);
        Assert.Equal(503, scene.ui.GetTopPanelZ());
        Assert.Equal(new byte[] { 1, 2 }, Shown("DetailImage"));
        Assert.Equal("Other", Get<Text>("DetailTitle").text);
        scene.Click("DetailAdBtn");
        scene.Click("DetailCloseBtn");
        Assert.False(detail.activeSelf);
        // The icon click and the detail ad button click both reach clickEvt, each passing 1.
        Assert.Equal(new[] { 1, 1 }, clicks);
        Assert.Equal(new[] { "1:7", "1:7" }, log);
    }

    [Fact]
    public void AnImageIsFetchedOnceCachedOnDiskAndSentOnlyToActiveRequesters()
    {
        // Binding to port 0 lets the operating system pick a free port, which is released again so
        // HttpListener can take it.
        TcpListener free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        string host = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
        free.Stop();
        int hits = 0;
        using HttpListener http = new HttpListener();
        http.Prefixes.Add(host);
        http.Start();
        ThreadPool.QueueUserWorkItem(_ =>
        {
            // Every request is counted and answered with the single byte 9; the loop ends when
            // stopping the listener makes GetContext throw, and the empty catch swallows that.
            try { while (true) { var c = http.GetContext(); hits++; c.Response.OutputStream.Write(new byte[] { 9 }); c.Response.Close(); } }
            catch { }
        });
        string url = host + "i.png";
        Promote(url);
        // The game count is set through PlayerPrefs here instead of scene.data, before Start runs.
        PlayerPrefs.SetInt("GAMETIMES", 11);

        Start();
        // Opening and closing the detail panel before the download finishes leaves its request
        // inactive, so the texture reaches only the icon.
        scene.Click("PromoMoreBtn");
        scene.Click("DetailCloseBtn");
        scene.Wait(0.2f);
        // Icon and detail share one url, so only one request is made.
        Assert.Equal(1, hits);
        Assert.Equal(new byte[] { 9 }, Shown("PromoIconBtn"));
        Assert.Null(Shown("DetailImage"));
        Assert.Equal(new[] { "1:7" }, log);
        // The cache file is named after the url's string hash, inside ImageCache under dataPath.
        string file = Path.Combine(dataPath, "ImageCache", url.GetHashCode().ToString());
        Assert.Equal(new byte[] { 9 }, File.ReadAllBytes(file));

        // Reopening the detail panel shows the image without a Wait and without another request.
        scene.Click("PromoMoreBtn");
        Assert.Equal(new byte[] { 9 }, Shown("DetailImage"));
        Assert.Equal(1, hits);

        http.Stop();
        // With the server stopped and the cached file overwritten, the fresh Start showing byte 5
        // proves the cache is read instead of the url.
        File.WriteAllBytes(file, new byte[] { 5 });
        Start();
        scene.Wait(0.2f);
        Assert.Equal(new byte[] { 5 }, Shown("PromoIconBtn"));
    }

    [Fact]
    public void AFailedDownloadLeavesTheButtonHiddenAndTheEditorUsesInspectorValues()
    {
        PlayerPrefs.SetInt("GAMETIMES", 11);
        // This file is never created, so the download fails.
        Promote("file://" + Path.Combine(dataPath, "none.png"));
        Start();
        scene.Wait(0.2f);
        Assert.False(Get<Button>("PromoIconBtn").gameObject.activeSelf);
        Assert.Empty(log);
        Assert.Empty(Directory.GetFiles(Path.Combine(dataPath, "ImageCache")));

        // In the editor the promotion list is ignored and the inspector's values, id 0 and this
        // title, are shown and logged instead.
        Application.isEditor = true;
        Start();
        scene.Wait(0.2f);
        Assert.True(Get<Button>("PromoIconBtn").gameObject.activeSelf);
        Assert.Equal("测试的应用", Get<Text>("PromoTitle").text);
        Assert.Equal(new[] { "1:0" }, log);
    }

    [Fact]
    public void AnEmptyUrlIsAnsweredAtOnceAndCallbacksAreSentOnceToActiveOnes()
    {
        Start();
        Req a = new Req(), b = new Req { on = false };
        // An empty url calls back at once with a null texture.
        TextureTool.DownTexture("", a);
        Assert.Equal(new Texture2D[] { null }, a.got);

        DownTextureVO vo = new DownTextureVO("c/", "u", null);
        Assert.False(vo.HasCallback);
        vo.AddCallback(a);
        vo.AddCallback(a);
        vo.AddCallback(b);
        // After the first send, a has two textures and the inactive b has none, and the callback a
        // added during delivery is still waiting.
        a.again = () => vo.AddCallback(a);
        Texture2D tex = new Texture2D(new byte[0]);
        vo.SendCallback(tex);
        Assert.Equal(2, a.got.Count);
        Assert.Empty(b.got);
        Assert.True(vo.HasCallback);

        a.again = null;
        // A send with null still delivers the texture from the earlier send, and the list empties
        // once no callback adds itself again.
        vo.SendCallback(null);
        Assert.Same(tex, a.got[2]);
        Assert.False(vo.HasCallback);
    }
}
