/*
 * Fills a UI Text with the localized string for key on Start or on UpdateText, taking the first
 * Text among its children when none is assigned; an empty key leaves the text untouched.
 */
using UnityEngine;
using UnityEngine.UI;

public class ULanguageItem : MonoBehaviour {
	public string key;
	public UnityEngine.UI.Text component;
	
	// Use this for initialization
	void Start () {
		SetValue();
	}

    public void UpdateText()
    {
        SetValue();
    }

    private void SetValue()
    {
		if (component == null) {
			component = this.GetComponentInChildren<UnityEngine.UI.Text> ();
		}
		if (component != null && key.Length > 0) {
			component.text = ULanguageManager.GetString (key);
		}
	}
}
