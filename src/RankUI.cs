/*
 * Shows the high-score panel: Show opens it through UIManager, fills its rows from ScoreManager's
 * list and keeps a callback that OnClose runs after hiding it. Show uses the instance set in
 * Awake.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class RankUI : MonoBehaviour {
	public const string NAME = "RankUI";
	public static RankUI instance;

	public RankUIItem[] m_RankUIItems;
	public GameObject objRankContent;
	public GameObject objNoDataContent;

	void Awake()
	{
		instance = this;
	}

	public static void Show(CallBack_Void _callBack)
	{
		UIManager.instance.ShowPanel(NAME, 0);
		instance.Refresh();
		instance.m_CallBack = _callBack;

		GPVideoManager.PlayVideo((int)ThirdADType.排行榜界面, 0, 0, null);
	}

	public void OnClose()
	{
		UIManager.instance.HidePanel(NAME, false);
		if(m_CallBack != null)
			m_CallBack();
	}

	/// <summary>
	/// 刷新数据
	/// </summary>
	void Refresh()
	{
		int tMax = m_RankUIItems.Length;
		int tRealCount = 0;

		List<HighScoreData> tHighScores = ScoreManager.instance.GetHighScoreList();

		// A null or empty list shows the no-data content instead of the rows.
		if(tHighScores == null || tHighScores.Count <= 0)
		{
			objNoDataContent.SetActive(true);
			objRankContent.SetActive(false);
		}
		else
		{
			tRealCount = tHighScores.Count;
			// Rows past the list are hidden and scores past the row count are not shown; with 3
			// scores and 5 rows, rows 3 and 4 are hidden.
			for(int i = 0;i < tMax;i++)
			{
				if(i < tRealCount)
				{
					m_RankUIItems[i].Init(tHighScores[i]);
					m_RankUIItems[i].objContent.SetActive(true);
				}
				else
				{
					m_RankUIItems[i].objContent.SetActive(false);
				}
			}

			objNoDataContent.SetActive(false);
			objRankContent.SetActive(true);
		}
	}

	CallBack_Void m_CallBack = null;
}
