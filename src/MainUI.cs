/*
 * Drives the main menu panel. Show displays it through UIManager and calls Refresh. Refresh syncs
 * the settings area, best score, music icon, no-ads button and restore button with stored state.
 * OnEnable switches to the menu music, clears the resurrection flag and hides the video banner.
 * The buttons hand control to other screens or to purchases. Start hides this panel, sets the game
 * running and shows GameUI. The rank button hides it and gives RankUI a callback that reopens it.
 * The no-ads purchase and the iOS restore both store the ISVIP flag that Refresh reads.
 */
using GMGSDK;
using UnityEngine;
using UnityEngine.UI;

public class MainUI : MonoBehaviour {
    public const string NAME = "MainUI";
    public static MainUI instance;

    public GameObject objSetContent;
    public Image imgMusic;

    [HowinInspectorLabel("音乐开启图片")]
    public string m_MusicOnSprite = "";

    [HowinInspectorLabel("音乐关闭图片")]
    public string m_MusicOffSprite = "";

    public GameObject objNoADsBtn;
    public GameObject objRecoverBtn;

    public Text textBestScore;

    /// <summary>
    /// Visibility of the settings area is kept here, so it survives a hide and Show, which
    /// re-applies it in Refresh.
    /// </summary>
    bool is_ShowSetContent = false;

    void Awake() {
        instance = this;
    }

    public static void Show() {
        UIManager.instance.ShowPanel(NAME);
        instance.Refresh();
    }

    void OnEnable() {
        Debug.LogError("MianUI OnEnable");
        MusicManager.instance.PlayUIBGM();


        DataController.instance.is_Resurrection = false;

        if (GPVideoManager.instance != null) GPVideoManager.instance.HideBanner();
    }

    void Refresh() {
        objSetContent.SetActive(is_ShowSetContent);

        var listHighScore = ScoreManager.instance.GetHighScoreList();
        // With no scores the best is shown as "0". Otherwise entry 0 of the list is shown as the
        // best.
        if (listHighScore == null || listHighScore.Count <= 0) {
            textBestScore.text = "0";
        }
        else {
            textBestScore.text = listHighScore[0].m_Score.ToString();
        }

        ImageUtil.SetSprite(imgMusic,
            MusicManager.instance.isMusic ? m_MusicOnSprite : m_MusicOffSprite);

        // ISVIP is set by a no-ads purchase or restore. There is no else branch, so Refresh never
        // re-shows the button.
        if (PlayerUtils.GetInt("ISVIP", 0) > 0) {
            objNoADsBtn.SetActive(false);
        }

        // The restore button exists only on iOS. It is hidden on every other platform.
        if (DataController.IsIos) {
            objRecoverBtn.SetActive(true);
        }else {
            objRecoverBtn.SetActive(false);
        }
    }

    /// <summary>
    /// The order is: hide the menu, set Master.gameState to Running, switch to the game music, then
    /// show GameUI.
    /// </summary>
    public static void OnClickStart() {
        UIManager.instance.HidePanel(NAME);
        Master.gameState = GameState.Running;
        MusicManager.instance.PlayGameBGM();
        GameUI.Show();
    }

    public void OnClose() {
        // Closing exits the game through the payment SDK, and only on Android. Other platforms
        // ignore it.
        if (Application.platform == RuntimePlatform.Android) {
            PaymentManager.instance.paymentSdk.exitGame();
        }
    }

    public void OnClickSetBtn() {
        is_ShowSetContent = !is_ShowSetContent;
        objSetContent.SetActive(is_ShowSetContent);
    }

    public void OnClickMusicBtn() {
        // Toogle flips the stored music flag, and the icon is then picked from the new value.
        MusicManager.instance.Toogle();
        ImageUtil.SetSprite(imgMusic,
            MusicManager.instance.isMusic ? m_MusicOnSprite : m_MusicOffSprite);
    }

    public void OnClickRankBtn() {
        // Passing Show as the close callback brings the menu back and runs Refresh again.
        RankUI.Show(() => { Show(); });
        UIManager.instance.HidePanel(NAME);
    }

    public void OnClickNoAD() {
        PaymentManager.instance.StartPayment(DataController.instance.m_NoADCharge, -1, OnClearADCallBack);
    }

    /// <summary>
    /// A failed purchase does nothing. On success, VIP is set in GMGSDK and ISVIP is saved as 1, so
    /// later Refreshes keep the button hidden as well.
    /// </summary>
    void OnClearADCallBack(bool _restult, int _param1, int _param2) {
        if (_restult) {
            UIManager.instance.showAlertTip(ULanguageManager.GetString("AD Clear Success"));
            GMGSDK.GMGSDK.SetIsVIP(true);
            PlayerUtils.Save("ISVIP", 1);
            objNoADsBtn.SetActive(false);
        }
    }

    public void OnClickRecoverBtn() {
        if (DataController.IsIos) {
            // The flag defaults to 0 and is set to 1 in the restore callback. This allows one
            // restore per stored preferences.
            if (PlayerPrefs.GetInt("Restore_Transcation") == 1) {
                UIManager.instance.showAlertTip("已经恢复过应用内购买，请勿重复恢复！");
                return;
            }

            IOSSDKManager.instance.ShowIOSAlertView("恢复功能说明",
                "当游戏卸载又重新安装时，\n" + "点击”恢复“按钮，\n" + "可以恢复该苹果账号上购买过的永久性物品\n" + "(如角色、宠物、VIP等），\n" + "但不包含钻石、金币等消耗性物品和游戏进度。",
                "恢复", "关闭", index => {
                    // The callback gets the pressed button index as a string, and "0" matches the
                    // first button label passed, "恢复".
                    if (index.Equals("0")) {
                        IOSPaymentManager.instance
                            .restoreCompletedTransactions((result, chargeId, productIdentifier) => {
                                // The flag is saved before the product is checked, so any restore
                                // callback uses up the one restore.
                                PlayerPrefs.SetInt("Restore_Transcation", 1);
                                if (!string.IsNullOrEmpty(productIdentifier)) {
                                    // Only this product grants VIP here. The no-ads button is not
                                    // hidden until the next Refresh.
                                    if (productIdentifier.Equals("com.example.ballsrides.removeAD")) {
                                        GMGSDK.GMGSDK.SetIsVIP(true);
                                        PlayerUtils.Save("ISVIP", 1);
                                    }
                                }
                            });
                    }
                });
        }
    }
}
