/*
 * Static localization table loaded from a Resources text asset named after a language code. The
 * static constructor derives the code from the system language and loads it, and SetLanguage
 * reloads for another code. Each key=value line becomes a dictionary entry, and GetString logs a
 * missing key and returns an empty string.
 */
using UnityEngine;
using System.Collections.Generic;


public class ULanguageManager  {
	private const string configPath = "Language/";
	/// <summary>
	/// This two-character sequence in a value is turned into a real newline while loading.
	/// </summary>
	private const string NEWLINESTR = "/n";
	private static TextAsset data = null;

	private static Dictionary<string, string> lanDic = new Dictionary<string, string>();
	
	private static string languageCode = "";

	static ULanguageManager(){
		Initialize ();
	}
	/// <summary>
	/// Initializes this instance.
	/// </summary>
	private static void Initialize(){
		languageCode=ULanguageUtil.SystemLanguageToCode(Application.systemLanguage);
		LoadLocalConfig ();
	}
	//这里默认为加载本地配置表
	private static void LoadLocalConfig() {
		lanDic.Clear ();
		// A missing asset for the current code falls back to Language/en, while languageCode keeps
		// the requested code, so GetLang still reports it.
		data = Resources.Load<TextAsset> (configPath + languageCode);
		if (data == null || data.text == null) {
			Debug.LogError ("Resources/Language/" + languageCode + "配置文件加载失败！");
			data = Resources.Load<TextAsset> ("Language/en");
		}
		char [] chs= { '\r','\n'};
		// Splitting on both CR and LF with empty entries removed handles either line ending and
		// skips blank lines.
		string[] lans = data.text.Split(chs, System.StringSplitOptions.RemoveEmptyEntries);
		int lanCount=lans.Length;
		string [] lanSplits=null;
		for (int i=0;i<lanCount;i++) {
			string lan = lans [i];
			// The limit of 2 splits only at the first '=', so values may contain '=', e.g. "a =
			// b=c" gives key a and value b=c; lines with no '=' are skipped.
			lanSplits = lan.Split(new char[] { '=' }, 2);
			if (lanSplits.Length == 2) {
				lanSplits[1]=lanSplits[1].Replace(NEWLINESTR,"\n");
				// Keys and values are trimmed; a repeated key keeps its first value and logs an
				// error, since AddString never overwrites.
				AddString (lanSplits[0].Trim(),lanSplits[1].Trim());
			}
		}
	}

	/// <summary>
	/// Sets the language.
	/// </summary>
	/// <param name="lang">Lang.</param>
	public static void SetLanguage(SystemLanguage lang){
		languageCode = ULanguageUtil.SystemLanguageToCode (lang);
		LoadLocalConfig ();
	}

	/// <summary>
	/// Sets the language.
	/// </summary>
	/// <param name="langCode">Lang code.</param>
	public static void SetLanguage(string langCode){
		languageCode = langCode;
		LoadLocalConfig ();
	}

	/// <summary>
	/// Gets the lang.
	/// </summary>
	/// <returns>The lang.</returns>
	public static string GetLang(){
		return languageCode;
	}

	/// <summary>
	/// 是否存在字段
	/// </summary>
	public static bool HasString(string key){
		if(!lanDic.ContainsKey(key)){
			Debug.LogError("语言包中不包含字段:" + key);
			return false;
		}
		return true;
	}

	/// <summary>
	/// 添加字段
	/// </summary>
	public static void AddString(string key, string value){
		if(lanDic.ContainsKey(key)){
			Debug.LogError("字段重复:" + key);
		}else
			lanDic.Add(key, value);
	}

    /// <summary>
    /// 移除字段
    /// </summary>
    /// <param name="key"></param>
    public static void RemoveString(string key)
    {
        if (!lanDic.ContainsKey(key))
        {
            Debug.LogError("移除字段失败:" + key);
        }
        else
            lanDic.Remove(key);
    }
    
	/// <summary>
	/// 获取文本
	/// </summary>
	public static string GetString(string key){
		if (HasString (key)) {
			return lanDic[key];
		}
		return string.Empty;
	}

	/// <summary>
	/// 获得语言包字典
	/// </summary>
	public static Dictionary<string, string> GetAll () {
		// Returns the live dictionary, so changes made through it affect lookups until the next
		// load clears it.
		return lanDic;
	}

	/// <summary>
	/// 获得语言包字典的长度
	/// </summary>
	public static int GetCount () {
		return lanDic.Count;
	}

	/// <summary>
	/// 获得当前语言配置的所有Text文本
	/// </summary>
	/// <returns></returns>
	public static string GetText()
	{
		if (data == null)
		{
			return "";
		}
		else
		{
			return data.text;
		}
	}
}
