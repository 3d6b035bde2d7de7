/*
 * Scores the player's pass through a ring by vertical distance from its centre. Within
 * m_SmallRadius it counts as a combo, within m_BigRadius as an outer hit, and otherwise as a miss.
 * Init scales both ring objects by those same values and triggers the Start animation.
 */
using UnityEngine;
using Howin;

public class ScoreCircle : MonoBehaviour
{
    public int ID;
    public GameObject objBigCircle;
    public GameObject objSmallCirCle;
    public Animator m_Animator;
    [HowinInspectorLabel("内得分圈半径(内圈缩放值)")]
    public float m_SmallRadius = 0.5f;
    [HowinInspectorLabel("外得分圈半径(外圈缩放值)")]
    public float m_BigRadius = 1.3f;
    public void Init()
    {
        objBigCircle.transform.localScale = m_BigRadius * Vector3.one;
        objSmallCirCle.transform.localScale = m_SmallRadius * Vector3.one;
        m_Animator.SetTrigger("Start");

        objBigCircle.SetActive(true);
        objSmallCirCle.SetActive(true);
    }
    void OnTriggerEnter(Collider _collider)
    {
        if (_collider.CompareTag("Player"))
        {
            // The score sound plays for every player entry, misses included.
            MusicManager.instance.PlayGetScore();
            // Only vertical distance counts: with radii 0.5 and 1.3, an offset of 0.8 is an outer
            // hit and 1.5 a miss.
            float offset = Mathf.Abs(PlayerControl.self.tr.position.y - transform.position.y);
            //落到中心圈
            if (offset <= m_SmallRadius)
            {
                ScoreManager.instance.OnCombo();
                //脚本内执行动画
                m_Animator.SetTrigger("GetScore");
            }
            //落到外圈
            else if (offset > m_SmallRadius && offset <= m_BigRadius)
            {
                // The outer ring hides to mark the hit, and the combo still resets.
                objBigCircle.SetActive(false);
                ScoreManager.instance.OnBigCircleScore();
                ScoreManager.instance.StopCombo();
            }
            else
            {
                ScoreManager.instance.StopCombo();
            }
        }
    }
}
