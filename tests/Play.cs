using System;
using System.IO;
using GMGSDK;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A fresh start of the game for each test: the stand-ins' answers back to their defaults, saved
/// data in a new folder, the phone build.
/// </summary>
public abstract class Play : IDisposable
{
    protected GameScene scene;
    protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

    protected Play()
    {
        Application.persistentDataPath = dataPath;
        Application.isEditor = false;
        Application.platform = RuntimePlatform.Android;
        GMGSDK.GMGSDK.videoWatched = true;
        GMGSDK.GMGSDK.videoResultCode = AdPlayResultCode.NO_AD;
        GMGSDK.GMGSDK.videoCountdown = 0;
        GMGSDK.GMGSDK.bannerAvailable = true;
        GMGSDK.GMGSDK.bannerShowing = false;
        GMGSDK.GMGSDK.bannerRequests = GMGSDK.GMGSDK.bannerResumes = 0;
        GMGSDK.GMGSDK.promotions.Clear();
        GMGSDK.GMGSDK.promotionLog.Clear();
        GMGSDK.GMGSDK.isVIP = false;
        PaymentManager.instance = new PaymentManager();
        IOSPaymentManager.instance = new IOSPaymentManager();
        IOSSDKManager.instance = new IOSSDKManager();
        ServerData.parameters.Clear();
        DataController.Is_ShowCommentView = false;
    }

    /// <summary>Builds the scene and runs its first frame (every Start).</summary>
    protected GameScene Start()
    {
        PlayerLoop.Reset();
        scene = GameScene.Build();
        PlayerLoop.RunFrame(GameScene.FrameTime);
        return scene;
    }

    /// <summary>What the game printed while act ran.</summary>
    protected static string Log(Action act)
    {
        TextWriter old = Console.Out;
        StringWriter w = new StringWriter();
        Console.SetOut(w);
        try { act(); } finally { Console.SetOut(old); }
        return w.ToString().Replace("\r", "");
    }

    public void Dispose()
    {
        PlayerLoop.Reset();
        if (Directory.Exists(dataPath)) Directory.Delete(dataPath, true);
    }
}
