/*
 * Runs the revival wait panel: Refresh starts a countdown that Update advances each frame,
 * shrinking imgCountTime until the time reaches m_CountTime, when OnResult ends the game and opens
 * ResultUI. Each tap adds m_ReduceTime to the elapsed time. The revive button pauses the
 * countdown, revives at once in the editor, and otherwise plays a video ad that revives on success
 * or resumes the countdown on failure.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class ResurrectionUI : MonoBehaviour {
	public const string NAME = "ResurrectionUI";
	public static ResurrectionUI instance;

	[HowinInspectorLabel("可复活倒计时时长")]
	public float m_CountTime = 5f;
	[HowinInspectorLabel("每点击一次，减少等待的时间")]
	public float m_ReduceTime = 1f;

	/// <summary>
	/// 死亡后等待复活时间倒计时
	/// </summary>
	public Image imgCountTime;

	public Text textCurScore;
	public Text textBestScore;

	bool is_StartCountDown =  false;
	float i_CountTime = 0f;

	void Awake()
	{
		instance = this;
	}

	// Update is called once per frame
	void Update () {
		UpdateCountDown();
	}

	/// <summary>
	/// 更新死亡复活倒计时
	/// </summary>
	void UpdateCountDown()
	{
		if(is_StartCountDown)
		{
			i_CountTime += Time.deltaTime;
			// With m_CountTime 5 and 2 seconds elapsed, fill is 1 - 2/5 = 0.6; once elapsed
			// reaches 5 the flag is cleared first, so OnResult runs once.
			if(i_CountTime >= m_CountTime)
			{
				is_StartCountDown = false;
				OnResult();
			}
			else
				imgCountTime.fillAmount = 1 - i_CountTime / m_CountTime;
		}
	}

	public static void Show()
	{
		UIManager.instance.ShowPanel(NAME, 0);
		instance.Refresh();
	}

	void OnEnable()
	{
		Debug.LogError("ResurrectionUI OnEnable");
	}

	/// <summary>
	/// 关闭等待复活界面
	/// </summary>
	public void OnClose()
	{
		UIManager.instance.HidePanel(NAME, false);
		// Closing ends the game at once, just as when the countdown runs out.
		OnResult();
	}

	/// <summary>
	/// 刷新数据
	/// </summary>
	void Refresh()
	{
		textCurScore.text = ScoreManager.instance.GetScore().ToString();

		List<HighScoreData> tHighScores = ScoreManager.instance.GetHighScoreList();

		if(tHighScores == null || tHighScores.Count <= 0)
		{
			textBestScore.text = ScoreManager.instance.GetScore().ToString();
		}
		else
		{
			textBestScore.text = tHighScores[0].m_Score.ToString();
		}

		is_StartCountDown = true;
		i_CountTime = 0f;
	}

	void OnResult()
	{
		Master.gameState = GameState.Over;
		UIManager.instance.HidePanel(NAME, false);
		ResultUI.Show();
	}

	public void OnClickResurrectionBtn()
	{
		is_StartCountDown = false;
		if(Application.isEditor)
		{
			UIManager.instance.HidePanel(NAME, false);
			PlayerControl.self.Resurrection();
			DataController.instance.is_Resurrection = true;
		}
		else
		{
			GPVideoManager.PlayVideo((int)VideoADType.死亡复活, 0, 0, (result) => {
				if (result)
				{
					// The ad reports later, so the state is checked again; a revive happens only
					// while the game is still waiting.
					if (Master.gameState == GameState.DieWaitResurrection)
					{
						UIManager.instance.showAlertTip(ULanguageManager.GetString("Resurrection success"));
						UIManager.instance.HidePanel(NAME, false);
						PlayerControl.self.Resurrection ();
						DataController.instance.is_Resurrection = true;
					}
				}
				else
				{
					is_StartCountDown = true;
				}

			});
		}
	}

	public void OnClickReduceWaitTime()
	{
		if(is_StartCountDown)
		{
			i_CountTime += m_ReduceTime;
		}
	}
}
