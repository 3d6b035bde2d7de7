/*
 * Checks the main menu buttons: the settings toggle, music on and off with its saved flag, the
 * remove-ads purchase, the iOS restore and the back button's exit. Clicks go through scene.Click,
 * and the billing and iOS stubs answer them. Each test sets the platform and the stub answers
 * before the Start or click that reads them. Saved prefs outlast a second Start within one test,
 * because the data folder stays the same.
 */
using UnityEngine;
using Xunit;

public class MenuTests : Play
{
    /// <summary>
    /// The tip expected when a restore is asked again after one succeeded.
    /// </summary>
    const string Restored = "已经恢复过应用内购买，请勿重复恢复！";

    [Fact]
    public void MenuButtonsToggleSettingsAndMusicAndExitOnAndroid()
    {
        Start();
        AudioSource audio = scene.music.m_AudioSource;

        // Click returns whether it reached an active button, and it returns false once NoADsBtn is
        // hidden.
        Assert.True(scene.Click("SetBtn"));
        Assert.True(MainUI.instance.objSetContent.activeSelf);
        scene.Click("SetBtn");
        Assert.False(MainUI.instance.objSetContent.activeSelf);

        scene.Click("MusicBtn");
        Assert.Equal(0f, audio.volume);
        Assert.Equal("music_off", MainUI.instance.imgMusic.sprite.name);
        // Music off is saved as IsMusicOn 0, and turning it on saves 1.
        Assert.Equal(0, PlayerPrefs.GetInt("IsMusicOn", 1));
        scene.Click("MusicBtn");
        Assert.Equal(1f, audio.volume);
        Assert.Equal("music_on", MainUI.instance.imgMusic.sprite.name);
        Assert.Equal(1, PlayerPrefs.GetInt("IsMusicOn", 0));
        // The music keeps playing after being turned back on, only its volume changed.
        Assert.True(audio.isPlaying);

        Assert.False(PaymentManager.instance.paymentSdk.exitRequested);
        scene.Click("BackBtn");
        // On Android the back button asks the billing SDK to exit the game.
        Assert.True(PaymentManager.instance.paymentSdk.exitRequested);
    }

    [Fact]
    public void MusicTurnedOnStartsTheMenuMusicWhenNothingPlays()
    {
        // The SDK reports music off before Start, so nothing plays until the button turns it on.
        PaymentManager.instance.paymentSdk.music = false;
        Start();
        Assert.False(scene.music.m_AudioSource.isPlaying);

        scene.Click("MusicBtn");

        Assert.True(scene.music.m_AudioSource.isPlaying);
        Assert.Equal("menu_music", scene.music.m_AudioSource.clip.name);
    }

    [Fact]
    public void RemoveAdsUnpaidChangesNothingPaidHidesTheButtonForGood()
    {
        Start();
        // Charge 1 answered unpaid: no tip, no VIP, ISVIP stays 0 and the button stays.
        Assert.Contains("billing: payment 1 not paid", Log(() => scene.Click("NoADsBtn")));
        Assert.False(scene.ui.textTip.gameObject.activeSelf);
        Assert.False(GMGSDK.GMGSDK.isVIP);
        Assert.Equal(0, PlayerPrefs.GetInt("ISVIP"));
        Assert.True(MainUI.instance.objNoADsBtn.activeSelf);

        PaymentManager.instance.answerPaid = true;
        scene.Click("NoADsBtn");

        Assert.Equal("Ads removed!", scene.ui.textTip.text);
        Assert.True(scene.ui.textTip.gameObject.activeSelf);
        Assert.True(GMGSDK.GMGSDK.isVIP);
        Assert.Equal(1, PlayerPrefs.GetInt("ISVIP"));
        Assert.False(MainUI.instance.objNoADsBtn.activeSelf);

        // A later start reads ISVIP 1 and keeps the button hidden.
        Start();
        Assert.False(MainUI.instance.objNoADsBtn.activeSelf);
        Assert.False(scene.Click("NoADsBtn"));
    }

    [Fact]
    public void RestoreOnIosShowsTheAlertRestoresOnceAndGrantsVip()
    {
        Application.platform = RuntimePlatform.IPhonePlayer;
        IOSPaymentManager.instance.restoredProduct = "com.example.ballsrides.removeAD";
        Start();

        // The stub alert answers "0", which lets the restore go on; the remove-ads product then
        // sets Restore_Transcation and VIP.
        Assert.True(scene.Click("RecoverBtn"));
        Assert.Equal("恢复功能说明", IOSSDKManager.instance.lastAlertTitle);
        Assert.Equal(1, PlayerPrefs.GetInt("Restore_Transcation"));
        Assert.True(GMGSDK.GMGSDK.isVIP);
        Assert.Equal(1, PlayerPrefs.GetInt("ISVIP"));

        IOSSDKManager.instance.lastAlertTitle = null;
        scene.Click("RecoverBtn");
        // The second restore skips the alert because the saved flag is 1, and only shows the tip.
        Assert.Null(IOSSDKManager.instance.lastAlertTitle);
        Assert.Equal(Restored, scene.ui.textTip.text);
    }

    [Fact]
    public void RestoreNeedsTheOkAnswerAndOnlyTheRemoveAdsProductGrantsVip()
    {
        Application.platform = RuntimePlatform.IPhonePlayer;
        Start();
        // Answer "1" stops the restore, so the flag stays 0.
        IOSSDKManager.instance.alertAnswer = "1";
        scene.Click("RecoverBtn");
        Assert.Equal(0, PlayerPrefs.GetInt("Restore_Transcation"));

        IOSSDKManager.instance.alertAnswer = "0";
        // Any restored product sets the flag, but only the remove-ads product grants VIP.
        IOSPaymentManager.instance.restoredProduct = "com.example.ballsrides.coins";
        scene.Click("RecoverBtn");
        Assert.Equal(1, PlayerPrefs.GetInt("Restore_Transcation"));
        Assert.False(GMGSDK.GMGSDK.isVIP);
        Assert.Equal(0, PlayerPrefs.GetInt("ISVIP"));
    }

    [Fact]
    public void RestoreIsIosOnlyAndBackExitsOnAndroidOnly()
    {
        Start();
        Assert.False(MainUI.instance.objRecoverBtn.activeSelf);
        // On Android a direct call to the handler shows no alert.
        MainUI.instance.OnClickRecoverBtn();
        Assert.Null(IOSSDKManager.instance.lastAlertTitle);

        Application.platform = RuntimePlatform.IPhonePlayer;
        scene.Click("BackBtn");
        Assert.False(PaymentManager.instance.paymentSdk.exitRequested);

        Application.isEditor = true;
        Application.platform = RuntimePlatform.LinuxPlayer;
        try
        {
            // The build symbol decides the restore button in the editor. It is reset in finally
            // because Play does not recreate SDKManager.
            SDKManager.instance.scriptDefineSymbol = "ios";
            Start();
            Assert.True(MainUI.instance.objRecoverBtn.activeSelf);
        }
        finally { SDKManager.instance.scriptDefineSymbol = "android"; }
    }
}
