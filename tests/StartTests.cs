/*
 * Checks the state the Play scene reaches after Start: payment config ready, the data object
 * registered as the SDK's UI interface, the menu shown while the other panels exist but stay
 * hidden, menu music playing, ten wall pieces on each side and the game in its Start state. The
 * other tests change the payment SDK's music flag before Start and drive the UI through the
 * registered interface.
 */
using UnityEngine;
using Xunit;

public class StartTests : Play
{
    [Fact]
    public void StartShowsTheMenuWithPanelsReadyAndWallsInPlace()
    {
        Start();
        scene.Wait(1);

        Assert.True(PayConfigManager.initialized);
        Assert.Same(scene.data, AldeniaManager.instance.uiInf);
        Assert.True(scene.ui.GetPanel("MainUI").activeSelf);
        Assert.Equal("0", MainUI.instance.textBestScore.text);
        Assert.Equal("music_on", MainUI.instance.imgMusic.sprite.name);
        foreach (string name in new[] { "GameUI", "RankUI", "ResultUI" }) Assert.False(scene.ui.GetPanel(name).activeSelf);
        Assert.NotNull(GameUI.instance);
        Assert.NotNull(RankUI.instance);
        Assert.NotNull(ResultUI.instance);
        Assert.Equal("menu_music", scene.music.m_AudioSource.clip.name);
        Assert.True(scene.music.m_AudioSource.isPlaying);
        Assert.Equal(10, scene.walls.transUpWallFather.childCount);
        Assert.Equal(10, scene.walls.transDownWallFather.childCount);
        // Positions are compared as strings, so Vector3's rounded ToString output decides equality
        // rather than exact floats.
        Assert.Equal(new Vector3(0, 0, 0.5f).ToString(), scene.player.transform.position.ToString());
        Assert.Equal(GameState.Start, Master.gameState);
    }

    [Fact]
    public void MusicPreferenceComesFromThePaymentSdk()
    {
        // The flag has to be set before Start so the music setting is read from it.
        PaymentManager.instance.paymentSdk.music = false;
        Start();

        Assert.False(scene.music.isMusic);
        Assert.Equal("music_off", MainUI.instance.imgMusic.sprite.name);
        Assert.False(scene.music.m_AudioSource.isPlaying);
    }

    [Fact]
    public void TheSdkReachesTheUiThroughTheRegisteredInterface()
    {
        Start();
        UIInf inf = AldeniaManager.instance.uiInf;

        inf.ShowAlertTip("hello");
        inf.ShowPanel("RankUI", 3);

        Assert.Equal("hello", scene.ui.textTip.text);
        Assert.True(scene.ui.textTip.gameObject.activeSelf);
        Assert.True(inf.getPanel("RankUI").activeSelf);
        Assert.Equal(3, scene.ui.GetTopPanelZ());
        // The tip hides itself by 2.1 seconds.
        scene.Wait(2.1f);
        Assert.False(scene.ui.textTip.gameObject.activeSelf);
    }
}
