/*
 * Holds one score and its date as a serializable record.
 */
using UnityEngine;
using System;
[Serializable]
public class HighScoreData
{
    /// <summary>
    /// Starts at zero until a score is assigned.
    /// </summary>
    public float m_Score = 0.0f;
    public string m_Date;
}
