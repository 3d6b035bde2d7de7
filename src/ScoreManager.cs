/*
 * Computes the running score and keeps a persisted high-score table. While Running, each Update
 * rebuilds the total from distance along Z plus combo and outer-ring points, truncated to one
 * decimal. ScoreCircle feeds OnCombo, OnBigCircleScore and StopCombo. Initialize loads the table
 * through PlayerUtils under HIGHSCORE, and SaveHighScore inserts a result, sorts the table and
 * writes it back.
 */
using UnityEngine;
using System.Collections.Generic;
using Howin;

public class ScoreManager : MonoBehaviour
{
    public static ScoreManager instance;
    /// <summary>
    /// 外圈得分数
    /// </summary>
    [HowinInspectorLabel("外圈得分数")]
    public float m_BigCircleScore = 1;
    /// <summary>
    /// 内圈初始得分数
    /// </summary>
    [HowinInspectorLabel("内圈初始得分数")]
    public float m_ComboScoreStart = 1;
    /// <summary>
    /// 内圈连击加成分数
    /// </summary>
    [HowinInspectorLabel("内圈连击加成分数")]
    public float m_ComboScoreAdd = 1;
    /// <summary>
    /// 路程得分系数
    /// </summary>
    [HowinInspectorLabel("路程得分系数")]
    public float m_ScoreCoefficient = 0.1f;
    /// <summary>
    /// 内圈连击次数
    /// </summary>
    int m_ComboNum = 0;
    /// <summary>
    /// 内圈连击得分数
    /// </summary>
    float m_ComboScoreNum = 0;
    /// <summary>
    /// 外圈得分数
    /// </summary>
    float m_BigCircleScoreNum = 0;
    /// <summary>
    /// 得分数
    /// </summary>
    float m_ScoreNum = 0;
    /// <summary>
    /// SaveHighScore sorts it highest first; entries loaded by GetHighScores keep their stored
    /// order.
    /// </summary>
    List<HighScoreData> m_HighScoreList = new List<HighScoreData>();

    void Awake()
    {
        instance = this;
    }
    /// <summary>
    /// Loading appends to m_HighScoreList rather than replacing it.
    /// </summary>
    public void Initialize()
    {
        GetHighScores();
    }
    /// <summary>
    /// 重置到初始状态
    /// </summary>
    public void ResetToStart()
    {
        // Clears points and the combo count; the high-score table is untouched.
        m_BigCircleScoreNum = 0;
        m_ComboScoreNum = 0;
        m_ComboNum = 0;
        m_ScoreNum = 0;
    }
    void Update()
    {
        UpdateScore();
    }

    #region update
    /// <summary>
    /// 更新积分
    /// </summary>
    void UpdateScore()
    {
        if (Master.gameState == GameState.Running)
        {
            // With coefficient 0.1, 123.7 units travelled and 3 bonus points, the raw total is
            // 15.37.
            m_ScoreNum = (PlayerControl.self.tr.position.z - PlayerControl.self.m_RoleStartPos.z) * m_ScoreCoefficient + m_ComboScoreNum + m_BigCircleScoreNum;

            // The int cast truncates toward zero: 15.37 becomes 153 and then 15.3, and -0.37
            // becomes -0.3.
            int m = (int)(m_ScoreNum * 10f);
            m_ScoreNum = m / 10.0f;
        }
    }
    #endregion
    /// <summary>
    /// 得到得分圈分数
    /// </summary>
    public void OnBigCircleScore()
    {
        m_BigCircleScoreNum += m_BigCircleScore;
        //判断GameUI是否为空
        if (GameUI.instance != null)
        {
            GameUI.instance.ShowUpText(m_BigCircleScore);
        }
    }
    /// <summary>
    /// 得到Combo分数
    /// </summary>
    public void OnCombo()
    {
        float scoreUp = 0;
        m_ComboNum++;
        //打印combo的值
        Debug.LogError("combo = " + m_ComboNum);

        // The counter rises first, so with start 1 and add 1 consecutive centre hits give 2, 3, 4
        // points.
        scoreUp = m_ComboScoreStart + m_ComboScoreAdd * m_ComboNum;

        m_ComboScoreNum += scoreUp;
        //判断GameUI是否为空
        if (GameUI.instance != null)
        {
            GameUI.instance.ShowUpText(scoreUp);
        }
    }
    public void StopCombo()
    {
        // Only the counter resets; points already earned in m_ComboScoreNum stay.
        m_ComboNum = 0;
    }
    /// <summary>
    /// 获取当前得分
    /// </summary>
    public float GetScore()
    {
        return m_ScoreNum;
    }
    /// <summary>
    /// 初始化最高分列表
    /// </summary>
    void GetHighScores()
    {
        //获取玩家保存的最高分
        string m_ScoreList = PlayerUtils.GetString("HIGHSCORE", "");
        // Stored as entries joined by ';', each a score and a date joined by '_'; nothing stored
        // leaves the list as it was.
        if (string.IsNullOrEmpty(m_ScoreList))
        {
            return;
        }
        else
        {
            //分开得分和时间列表
            string[] m_SaveScoreList = m_ScoreList.Split(';');
            for (int i = 0; i < m_SaveScoreList.Length; i++)
            {
                if (string.IsNullOrEmpty(m_SaveScoreList[i]))
                {
                    continue;
                }
                else
                {
                    // Each non-empty entry needs a '_' so scoreList[1] exists, and a score
                    // float.Parse can read.
                    HighScoreData data = new HighScoreData();
                    //将取到的玩家保存的同时包含分数以及时间的数据分开
                    string[] scoreList = m_SaveScoreList[i].Split('_');
                    //分别将从玩家保存的数据中分出来的数据赋给不同名称
                    data.m_Score = float.Parse(scoreList[0]);
                    data.m_Date = scoreList[1];

                    m_HighScoreList.Add(data);
                }
            }
        }
    }

    public void SaveHighScore(HighScoreData _scoreData)
    {
        // Scores of zero or below return before the list is touched.
        int m_Num = 0;
        string m_ScoreString = "";
        //如果分数小于等于0则不保存
        if (_scoreData.m_Score <= 0)
        {
            return;
        }
        else
        {
            //将得分数据加入分数列表
            m_HighScoreList.Add(_scoreData);
            //降序排序
            m_HighScoreList.Sort((HighScoreData x, HighScoreData y) => -x.m_Score.CompareTo(y.m_Score));
            //判断若得分数据总数大于10个时从最后开始清除
            if (m_HighScoreList.Count > m_HighScoreLength)
            {
                // After the descending sort (negated CompareTo) this drops only the lowest entry.
                // That keeps the list at m_HighScoreLength when it held at most that many before
                // the add.
                m_HighScoreList.RemoveAt(m_HighScoreLength);
            }
            //获取列表长度
            m_Num = m_HighScoreList.Count;
            //遍历列表，进行保存
            for (int i = 0; i < m_Num; i++)
            {
                //判断是否的第一条数据,不需要添加;
                if (i == 0)
                {
                    m_ScoreString = m_HighScoreList[i].m_Score + "_" + m_HighScoreList[i].m_Date;
                }
                else
                {
                    m_ScoreString = m_ScoreString + ";" + m_HighScoreList[i].m_Score + "_" + m_HighScoreList[i].m_Date;
                }
            }
            // The string uses the same ';' and '_' format that GetHighScores parses.
            PlayerUtils.Save("HIGHSCORE", m_ScoreString);
        }
    }
    /// <summary>
    /// 获取排行榜列表
    /// </summary>
    /// <returns></returns>
    public List<HighScoreData> GetHighScoreList()
    {
        // Returns the live list, so a caller's changes alter the table SaveHighScore writes.
        return m_HighScoreList;
    }

    /// <summary>
    /// Editor context-menu check: sorts m_testList highest first and logs each entry as
    /// score_date_, trailing separator included.
    /// </summary>
    [ContextMenu("测试")]
    public void Test()
    {
        m_testList.Sort((HighScoreData x, HighScoreData y) => -x.m_Score.CompareTo(y.m_Score));

        string testString = "";
        for (int i = 0; i < m_testList.Count; i++)
        {
            testString += m_testList[i].m_Score + "_" + m_testList[i].m_Date + "_";
        }

        Debug.LogError("_testString = " + testString);
    }

    /// <summary>
    /// 最高分列表的最大长度
    /// </summary>
    public int m_HighScoreLength = 10;

    public List<HighScoreData> m_testList = new List<HighScoreData>();

}
