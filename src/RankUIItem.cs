/*
 * Fills one ranking row's texts with a saved entry's score and date string.
 */
using UnityEngine;
using UnityEngine.UI;

public class RankUIItem : MonoBehaviour {
	public GameObject objContent;
	public Text textScore;
	public Text textDate;

	public void Init(HighScoreData _data)
	{
		textScore.text = _data.m_Score.ToString();
		textDate.text = _data.m_Date;
	}
}
