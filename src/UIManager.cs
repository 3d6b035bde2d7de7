using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows and hides the panels, which are scene objects under this one found by name and hidden
/// until first shown, and shows time-limited tips on the screen.
/// </summary>
public class UIManager : MonoBehaviour
{
    public static UIManager instance;

    public Text textTip;
    public float m_TipTime = 2f;

    Dictionary<string, int> m_Depths = new Dictionary<string, int>();

    void Awake()
    {
        instance = this;
    }

    public void ShowPanel(string panelName, int depth = 0)
    {
        m_Depths[panelName] = depth;
        GetPanel(panelName).SetActive(true);
    }

    /// <summary>
    /// The flag is passed by some callers and changes nothing: the panel is only hidden.
    /// </summary>
    public void HidePanel(string panelName, bool flag = false)
    {
        GetPanel(panelName).SetActive(false);
    }

    public GameObject GetPanel(string panelName)
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            if (transform.GetChild(i).name == panelName)
            {
                return transform.GetChild(i).gameObject;
            }
        }
        return null;
    }

    /// <summary>
    /// The highest depth among the shown panels, 0 when none is shown.
    /// </summary>
    public int GetTopPanelZ()
    {
        int top = 0;
        foreach (var pair in m_Depths)
        {
            GameObject panel = GetPanel(pair.Key);
            if (panel != null && panel.activeSelf && pair.Value > top)
            {
                top = pair.Value;
            }
        }
        return top;
    }

    /// <summary>
    /// A time-limited tip: it hides m_TipTime seconds after the last message.
    /// </summary>
    public void showAlertTip(string message)
    {
        textTip.text = message;
        textTip.gameObject.SetActive(true);
        StopCoroutine("HideTip");
        StartCoroutine("HideTip");
    }

    IEnumerator HideTip()
    {
        yield return new WaitForSeconds(m_TipTime);
        textTip.gameObject.SetActive(false);
    }
}
