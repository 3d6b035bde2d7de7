/*
 * Drives the in-game HUD: shows the running score every frame, asks for a banner each time the
 * panel is enabled, and plays a rising "+score" popup. Static Show and instance OnClose open and
 * close the panel through UIManager under NAME.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
/// <summary>
/// 用于控制游戏界面的脚本
/// </summary>
public class GameUI : MonoBehaviour
{
    public const string NAME = "GameUI";
    public static GameUI instance;

    public Text textScore;
    public DOTweenAnimation m_UpTextDTAnim;
    public Text textUpText;

    void Awake()
    {
        instance = this;
    }
    // Use this for initialization
    void OnEnable()
    {
        if (GPVideoManager.instance != null)
        {
            GPVideoManager.instance.ShowBanner();
        }
    }

    // Update is called once per frame
    void Update()
    {
        // N1 formats with one decimal place and the current culture's group separator.
        textScore.text = string.Format("{0:N1}", ScoreManager.instance.GetScore());
    }

    /// <summary>
    /// 显示界面的静态方法
    /// </summary>
    public static void Show()
    {
        UIManager.instance.ShowPanel(NAME);
    }

    /// <summary>
    /// 关闭
    /// </summary>
    public void OnClose()
    {
        UIManager.instance.HidePanel(NAME);
    }

    /// <summary>
    /// 显示上涨文本
    /// </summary>
    public void ShowUpText(float _score)
    {
        textUpText.text = "+" + _score.ToString();
        // Rewinding before playing forward restarts the tween from its start even if an earlier
        // popup is still running.
        m_UpTextDTAnim.DORewind();
        m_UpTextDTAnim.DOPlayForward();
        textUpText.gameObject.SetActive(true);

    }
    /// <summary>
    /// 隐藏上涨文本
    /// </summary>
    public void HideUpText()
    {
        textUpText.gameObject.SetActive(false);

    }
}
