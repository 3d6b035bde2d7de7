/*
 * Keeps music and sound effects for the whole game in one object that persists across scenes.
 * Awake parses the Resources text asset Audios/MusicData into a map from key to clip names.
 * One-shot effects resolve a key and index through that map and load the clip from
 * Resources/Audios. The stored IsMusicOn flag, on by default, gates every play call. Background
 * music switches between two inspector clips on m_AudioSource. Two context-menu tools regenerate
 * MusicData.txt from the public fields and log clips that no key references.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

public class MusicManager : MonoBehaviour {
    /// <summary>
    /// Each key maps to its list of clip names, or to null when the key's value part is empty.
    /// </summary>
    private Dictionary<string, string[]> m_dictText = new Dictionary<string, string[]>();

    public static MusicManager instance;

    public AudioSource m_AudioSource;
    public AudioClip   m_UIBGM;
    public AudioClip   m_GameBGM;

    public static MusicManager self {
        get { return instance; }
    }

    public bool isMusic {
        get { return (PlayerUtils.GetInt("IsMusicOn", 1) == 1); }
        set {
            PlayerUtils.Save("IsMusicOn", value ? 1 : 0);
        }
    }

    void Awake() {
        instance = this;
        // Each line has the form key:name|name. For example "Dead:die1|die2\r" gives the key
        // "Dead" with ["die1","die2"], and "Rope:" gives the key "Rope" with null. Stray \r
        // characters are removed from both parts. A repeated key makes Dictionary.Add throw.
        string[] val = Resources.Load<TextAsset>("Audios/MusicData").text.Split('\n');
        for (int i = 0; i < val.Length; i++) {
            if (string.IsNullOrEmpty(val[i])) {
                continue;
            }

            string[] tmp = val[i].Split(':');
            if (!string.IsNullOrEmpty(tmp[1])) {
                string tmp1 = tmp[1].Replace("\r", "");
                m_dictText.Add(tmp[0].Replace("\r", ""), tmp1.Split('|'));
            }
            else {
                m_dictText.Add(tmp[0].Replace("\r", ""), null);
            }
        }

        // DontDestroyOnLoad keeps the parsed map and the audio source alive between scenes.
        DontDestroyOnLoad(this);
    }

    /// <summary>
    /// 初始化
    /// </summary>
    public void Initialize() {
        // Overwrites the stored flag with the setting reported by the payment SDK.
        isMusic = PaymentManager.instance.paymentSdk.isMusic();
    }

    public void Toogle() {
        isMusic = !isMusic;
        if (isMusic)
            TurnVolumeOn();
        else {
            // Turning music off only mutes the volume, so the source keeps playing silently.
            // Turning it on restores volume 1, and starts the menu music if nothing is playing.
            StopAllCoroutines();
            TurnVolumeOff();
        }

        if (isMusic && !m_AudioSource.isPlaying) {
            PlayUIBGM();
        }
    }

    // 关闭背景音乐声音
    public void TurnVolumeOff() {
        m_AudioSource.volume = 0;
    }

    public void TurnVolumeOn() {
        if (isMusic) {
            m_AudioSource.volume = 1;
        }
    }

    public static AudioClip getAudioClip(string key, int index) {
        if (instance == null)
            return null;
        if (instance.m_dictText.ContainsKey(key) && instance.m_dictText[key] != null && instance.m_dictText[key].Length > 0) {
            // The index is clamped to the last name. For example, with ["a","b"] an index of 5
            // gives Min(5,1)=1, which is "b". An empty name returns null. A missing key or an
            // empty list logs an error and returns null.
            string val = instance.m_dictText[key][Mathf.Min(index, instance.m_dictText[key].Length - 1)];

            if (string.IsNullOrEmpty(val))
                return null;
            else
                return Resources.Load<AudioClip>("Audios/" + val);
        }
        else {
            Debug.LogError("MusicData key:" + key + " index:" + index);
            return null;
        }
    }

    /// <summary>
    /// 播放音效
    /// </summary>
    /// <param name="sourse">AudioSource组件</param>
    /// <param name="key">对应excel表里sound音效字段中读取的键值</param>
    /// <param name="isClear">是否清除总音效中的声音,true为清除，false为不清除</param>
    /// <param name="index">音效索引，默认为0</param>
    public static void PlayOneShot(AudioSource sourse, string key, bool isClear, int index = 0) {
        // With music off this returns before isClear is checked, so the source is not stopped
        // either.
        if (!instance.isMusic) {
            return;
        }

        if (isClear) {
            sourse.Stop();
        }


        if (string.IsNullOrEmpty(key))
            return;

        // Negative indexes are rejected here because the clamp in getAudioClip only limits the
        // upper end.
        if (index < 0)
            return;

        var clip = getAudioClip(key, index);
        if (clip == null)
            return;
        sourse.PlayOneShot(clip);
    }

    /// <summary>
    /// 播放背景音乐
    /// </summary>
    /// <param name="sourse"></param>
    /// <param name="key"></param>
    /// <param name="isLoop"></param>
    private static void PlayBackgroundMusic(AudioSource sourse, string key, bool isLoop, bool isForse = true) {
        if (string.IsNullOrEmpty(key))
            return;

        if (instance.isMusic) {
            // With isForse false a playing track is kept. Otherwise the source is stopped and
            // restarted with the new clip.
            if (!isForse && sourse.isPlaying)
                return;
            var clip = getAudioClip(key, 0);
            if (clip == null)
                return;
            sourse.Stop();
            sourse.clip = clip;
            sourse.loop = isLoop;
            sourse.Play();
        }
    }

    [ContextMenu("找出无用文件")]
    void test_findNotUse() {
        List<string> tmp = new List<string>();

        // Gathers every clip name listed in MusicData. Every clip under Resources/Audios whose
        // name is not in that list is then logged as unused.
        string[] val = Resources.Load<TextAsset>("Audios/MusicData").text.Split('\n');
        for (int i = 0; i < val.Length; i++) {
            if (string.IsNullOrEmpty(val[i])) {
                continue;
            }

            string[] tmp1 = val[i].Split(':');
            if (!string.IsNullOrEmpty(tmp1[1])) {
                string tmp2 = tmp1[1].Replace("\r", "");
                tmp.AddRange(tmp2.Split('|'));
            }
        }

        AudioClip[] allMusic = Resources.LoadAll<AudioClip>("Audios/");
        for (int i = 0; i < allMusic.Length; i++) {
            AudioClip tmp1 = allMusic[i];
            if (!tmp.Contains(tmp1.name)) {
                Debug.LogError("无用文件: " + tmp1.name);
            }
        }
    }

    [ContextMenu("转文件")]
    public void writeFile() {
        // Only public instance fields are read. The AudioClip fields m_UIBGM and m_GameBGM each
        // become "fieldName:clipName", while m_AudioSource and private fields are skipped.
        FieldInfo[] allFields = GetType().GetFields(BindingFlags.Instance | BindingFlags.Public);
        List<string> tmp = new List<string>();
        for (int i = 0; i < allFields.Length; i++) {
            if (allFields[i].FieldType == typeof(AudioClip)) {
                List<AudioClip> clips = new List<AudioClip>();
                clips.Add((AudioClip)allFields[i].GetValue(this));
                changeToMusicString(allFields[i], clips.ToArray(), tmp);
            }
            else if (allFields[i].FieldType == typeof(AudioClip[])) {
                changeToMusicString(allFields[i], (AudioClip[])allFields[i].GetValue(this), tmp);
            }
            else if (allFields[i].FieldType == typeof(List<AudioClip>)) {
                changeToMusicString(allFields[i], ((List<AudioClip>)allFields[i].GetValue(this)).ToArray(),
                    tmp);
            }
            else if (allFields[i].FieldType == typeof(string[])) {
                changeToMusicString(allFields[i], (string[])allFields[i].GetValue(this), tmp);
            }
            else if (allFields[i].FieldType == typeof(List<string>)) {
                changeToMusicString(allFields[i], ((List<string>)allFields[i].GetValue(this)).ToArray(),
                    tmp);
            }
            else if (allFields[i].FieldType == typeof(string)) {
                List<string> values = new List<string>();
                values.Add((string)allFields[i].GetValue(this));
                changeToMusicString(allFields[i], values.ToArray(), tmp);
            }
        }

        // The path is relative to the working directory, so this only works from the project root
        // in the editor.
        File.WriteAllLines("Assets/Resources/Audios/MusicData.txt", tmp.ToArray());
    }

    void changeToMusicString(FieldInfo field, string[] str, List<string> tmp) {
        if (str == null)
            return;

        // Null entries keep their place. For example, ["a",null,"c"] becomes "key:a||c" and
        // [null,"b"] becomes "key:|b". When parsed, the empty slot is a name for which
        // getAudioClip returns null.
        string value = field.Name + ":";
        for (int i = 0; i < str.Length; i++) {
            if (str[i] != null) {
                if (i != 0) {
                    value += "|";
                }

                value += str[i];
            }
            else if (i != 0) {
                value += "|";
            }
        }

        tmp.Add(value);
    }

    void changeToMusicString(FieldInfo field, AudioClip[] ac, List<string> tmp) {
        if (ac == null)
            return;

        // Same layout as the string version, but it writes each clip's name.
        string value = field.Name + ":";
        for (int i = 0; i < ac.Length; i++) {
            if (ac[i] != null) {
                if (i != 0) {
                    value += "|";
                }

                value += ac[i].name;
            }
            else if (i != 0) {
                value += "|";
            }
        }
        tmp.Add(value);
    }

    /// <summary>
    /// 播放ui界面音效
    /// </summary>
    /// <param name="key">对应excel表里sound音效字段中读取的键值</param>
    /// <param name="isClear">是否清除总音效中的声音,true为清除，false为不清除</param>
    /// <param name="index">音效索引，默认为0</param>
    public static void PlayOneShotUI(string key, bool isClear, int index = 0) {
        // Guards the static path, because PlayOneShot reads instance without a null check.
        if (instance == null) {
            return;
        }

        PlayOneShot(instance.m_AudioSource, key, isClear, index);
    }

    public void PlayShowRope() {
        PlayOneShotUI("Rope", false, 0);
    }

    public void PlayGetScore() {
        PlayOneShotUI("GetScore", false, 0);
    }

    public void PlayDead() {
        PlayOneShotUI("Dead", false, 0);
    }

    public void PlayUIBGM() {
        if (isMusic) {
            // Both music methods restart the chosen clip from the beginning in a loop, and do
            // nothing while music is off.
            m_AudioSource.clip = m_UIBGM;
            m_AudioSource.loop = true;
            m_AudioSource.Play();
        }
    }

    public void PlayGameBGM() {
        if (isMusic) {
            m_AudioSource.clip = m_GameBGM;
            m_AudioSource.loop = true;
            m_AudioSource.Play();
        }
    }

    public void StopBGM() {
        // Stops the source without checking the music flag.
        m_AudioSource.Stop();
    }

    public void ContinueBGM() {
        if (isMusic) {
            // Play starts the assigned clip again from its beginning, because StopBGM stopped it.
            // It does not continue from the stopped position.
            m_AudioSource.Play();
        }
    }
}
