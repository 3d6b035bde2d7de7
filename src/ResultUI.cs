using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using CommLib;

public class ResultUI : MonoBehaviour {
	public const string NAME = "ResultUI";
	public static ResultUI instance;

	public Text textCurScore;
	public Text textBestScore;

	void Awake()
	{
		instance = this;
	}

	public static void Show()
	{
		UIManager.instance.ShowPanel(NAME, 0);
		instance.Refresh();

		GPVideoManager.PlayVideo((int)ThirdADType.结算界面, 0, 0, null);
	}

	void OnEnable()
	{
		CheckIosHandle();
	}

	void Refresh()
	{
		// Each refresh counts as one more game played.
		if(DataController.instance != null)
			DataController.instance.m_GameTimes += 1;

		HighScoreData tData = new HighScoreData();

		float tScore = ScoreManager.instance.GetScore();

		textCurScore.text = tScore.ToString();

		tData.m_Score = tScore;
		// Builds the date as yyyyMMdd with zero-padded month and day. For example, March 7 gives
		// month "03" and day "07".
		tData.m_Date = System.DateTime.Now.Year.ToString() + (System.DateTime.Now.Month > 9 ? System.DateTime.Now.Month.ToString() : "0"+System.DateTime.Now.Month)
						+ (System.DateTime.Now.Day > 9 ? System.DateTime.Now.Day.ToString() : "0"+System.DateTime.Now.Day);

		ScoreManager.instance.SaveHighScore(tData);
		// Entry 0 is shown as the best score and is read after this round's score is saved. A score
		// of 0 is not saved, so the list may be empty; the current score is shown then.
		textBestScore.text = (ScoreManager.instance.GetHighScoreList().Count > 0 ? ScoreManager.instance.GetHighScoreList()[0].m_Score : tScore).ToString();
	}

	public void OnClickReStartBtn()
	{
		MainUI.Show();
		WallManager.instance.ResetToStart();
		PlayerControl.self.ResetToStart();

		CameraFollow.self.ResetToStart();
		ScoreManager.instance.ResetToStart();

		UIManager.instance.HidePanel(NAME, false);
	}
		
	/// <summary>
	/// 检测IOS系统是否要弹出评论
	/// </summary>
	void CheckIosHandle()
	{
		// Runs every time the panel is enabled. Clearing the flag means the review prompt is shown
		// once per time the flag is set.
		if(DataController.IsIos && DataController.Is_ShowCommentView)
		{
			DataController.instance.ShowCommentView();
			DataController.Is_ShowCommentView = false;
		}
	}
}
