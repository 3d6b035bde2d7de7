/*
 * Game-wide controller that, on Start, initializes payment config, registers itself with
 * AldeniaManager as its UI interface, starts the music and score managers, shows the main UI,
 * cycles the game, rank and result panels, then counts launches on iOS. Other code reaches it
 * through the static instance set in Awake. Its panel helpers only forward to UIManager.instance,
 * and IsIos decides which platform paths run here and in the ad code.
 */
using UnityEngine;

public class DataController : MonoBehaviour, UIInf
{
    public static DataController instance;

    public static bool Is_ShowCommentView=false;

    [DortanorInspectorLabel("去广告计费点id")]
    public int m_NoADCharge = 0;//去广告计费点
    /// <summary>
    /// Backed by PlayerUtils under the key GAMETIMES, so the count outlives the session; every get
    /// and set goes to storage rather than to a field.
    /// </summary>
    public int m_GameTimes
    {
        get
        {
            return PlayerUtils.GetInt("GAMETIMES");
        }
        set
        {
            PlayerUtils.Save("GAMETIMES", value);
        }
    }
    public bool is_Resurrection = false;//是否已经复活
    // Use this for initialization
    void Awake()
    {
        instance = this;
    }
    // Use this for initialization
    void Start()
    {
        PayConfigManager.Initialize();
        AldeniaManager.instance.RegisterUIInf(this);
        MusicManager.instance.Initialize();
        ScoreManager.instance.Initialize();
        MainUI.Show();
        is_Resurrection = false;
        InitPanels();

        CheckPlayTimes();
    }

    /// <summary>
    /// 初始化界面
    /// </summary>
    private void InitPanels()
    {

        // Each panel is shown and then hidden at once, so none of GameUI, RankUI or ResultUI is
        // visible when Start finishes.
        UIManager.instance.ShowPanel("GameUI", 0);
        UIManager.instance.HidePanel("GameUI");

        UIManager.instance.ShowPanel("RankUI", 0);
        UIManager.instance.HidePanel("RankUI");

        UIManager.instance.ShowPanel("ResultUI", 0);
        UIManager.instance.HidePanel("ResultUI");


    }
    //显示限时提示
    public void ShowAlertTip(string message)
    {
        UIManager.instance.showAlertTip(message);
    }
    //显示某一个面板
    public void ShowPanel(string panelName, int depth = 0)
    {
        UIManager.instance.ShowPanel(panelName, depth);
    }
    //返回某个面板
    public GameObject getPanel(string panelName)
    {
        return UIManager.instance.GetPanel(panelName);
    }
    public void showNotePanel(NOTE_FROM from, NOTE_REASON reason, string data = "")
    {
    }

    public static bool IsIos
    {
        get
        {
            if (Application.isEditor)
            {
                // In the editor the platform comes from the SDK manager's scriptDefineSymbol, so
                // iOS paths can be run without a device.
                return SDKManager.instance.scriptDefineSymbol == "ios";
            }

            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                return true;
            }

            return false;
        }
    }

    public bool IsPromotion
    {
        get
        {
            // True from a stored count of 11 on: 10 gives false, 11 gives true.
            return m_GameTimes > 10;
        }
    }
    private void CheckPlayTimes()
    {
        if (IsIos)
        {
            // PLAY_GAMES is raised on every iOS start; only a start that reads exactly 2 checks
            // notification status and flags the comment view, and later starts read 3 or more.
            int times = PlayerUtils.GetInt("PLAY_GAMES");
            if (times == 2)
            {
                IOSSDKManager.instance.CheckNotificationStatus();
                Is_ShowCommentView = true;
            }
            PlayerUtils.Save("PLAY_GAMES", times + 1);
        }
    }

    public void ShowCommentView()
    {
        string commentCount = ServerData.GetStringParam("CommentCount", "0");
        // A value of "0", which is also the fallback passed here, turns the comment view off; any
        // other string is handed to the SDK unchanged.
        if (commentCount.CompareTo("0") == 0)
        {
            return;
        }
        IOSSDKManager.instance.ShowCommentView(commentCount);
    }
}
