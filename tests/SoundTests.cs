/*
 * Checks the music manager and the language manager against the Play scene and the files under
 * Assets/Resources. Src is the scene's audio source, and its clip and lastOneShot names are what
 * most music checks read; Log returns the prefixed lines an action writes. Language tests write a
 * file under a fresh code, switch to it, and in finally delete it and switch back to English so
 * later tests see the shipped files. Private members are reached through reflection with the Any
 * flags.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static ULanguageManager;
using static UnityEngine.SystemLanguage;

public class SoundTests : Play
{
    const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
    static readonly string Res = Path.Combine(AppContext.BaseDirectory, "Assets", "Resources");

    AudioSource Src => scene.music.m_AudioSource;

    static string Lang(string code) => Path.Combine(Res, "Language", code + ".txt");

    /// <summary>
    /// The random hex suffix keeps a test's language file from clashing with a shipped one or with
    /// another test's.
    /// </summary>
    static string NewCode() => "t" + Guid.NewGuid().ToString("N");

    [Fact]
    public void RunPlaysMusicDataClipsAndSwitchesMusic()
    {
        Start();
        Assert.Equal("menu_music", Src.clip.name);
        // Pressing starts a run, which plays the rope one-shot and switches the background to the
        // looping game_music.
        scene.Down();
        Assert.Equal("rope", Src.lastOneShot.name);
        Assert.True(Src.isPlaying && Src.loop && Src.clip.name == "game_music");
        // A short hold, a release and three seconds of play lead to the dead clip.
        scene.Wait(0.3f); scene.Up(); scene.Wait(3);
        Assert.Equal("dead", Src.lastOneShot.name);
        scene.music.PlayGetScore();
        Assert.Equal("score", Src.lastOneShot.name);
        scene.music.StopBGM();
        Assert.False(Src.isPlaying);
        scene.music.ContinueBGM();
        Assert.True(Src.isPlaying && Src.clip.name == "game_music");
        scene.music.PlayUIBGM();
        Assert.Equal("menu_music", Src.clip.name);
    }

    [Fact]
    public void MusicOffSilencesAllAndClipLookupKeepsItsRules()
    {
        Start();
        // After MusicBtn is clicked, none of these calls logs a sound, PlayGameBGM keeps
        // menu_music as the clip, and ContinueBGM after StopBGM leaves the source stopped.
        scene.Click("MusicBtn");
        Assert.Equal("", Log(() =>
        {
            MusicManager.PlayOneShotUI("Rope", true);
            scene.music.PlayDead();
            scene.music.PlayGameBGM();
            Assert.True(Src.isPlaying && Src.clip.name == "menu_music");
            scene.music.StopBGM();
            scene.music.ContinueBGM();
        }));
        Assert.False(Src.isPlaying);
        Assert.Null(Src.lastOneShot);

        scene.Click("MusicBtn");
        // m_dictText maps a key to its clip names; reflection adds a list with an empty name and a
        // null entry to exercise the lookup.
        var map = (Dictionary<string, string[]>)typeof(MusicManager).GetField("m_dictText", Any).GetValue(scene.music);
        map["Mix"] = new[] { "rope", "", "dead" };
        map["None"] = null;
        string log = Log(() =>
        {
            foreach (int i in new[] { 1, 9, -1, 0 }) MusicManager.PlayOneShotUI("Mix", false, i);
            MusicManager.PlayOneShotUI("None", false);
            MusicManager.PlayOneShotUI("Nope", false, 2);
            MusicManager.PlayOneShotUI("Mix", true);
        });
        // Of the four Mix indexes only two produce sounds, dead and then rope; a null list or a
        // missing key logs an error naming key and index, and a call without an index reports
        // index 0.
        Assert.Equal("audio: one shot dead\naudio: one shot rope\nerror: MusicData key:None index:0\n"
            + "error: MusicData key:Nope index:2\naudio: one shot rope\n", log);
        Assert.False(Src.isPlaying);
    }

    [Fact]
    public void EditorToolsListUnusedClipsAndRewriteMusicData()
    {
        Start();
        // A zero-byte wav with a fresh name is put under Resources/Audios so the unused-clip scan
        // has it to report.
        string name = "unused" + Guid.NewGuid().ToString("N"), clip = Path.Combine(Res, "Audios", name + ".wav");
        string cwd = Environment.CurrentDirectory, project = Path.Combine(dataPath, "project");
        Directory.CreateDirectory(Path.Combine(project, "Assets", "Resources", "Audios"));
        File.WriteAllBytes(clip, new byte[0]);
        try
        {
            string log = Log(() => typeof(MusicManager).GetMethod("test_findNotUse", Any).Invoke(scene.music, null));
            Assert.Equal("error: 无用文件: " + name + "\n", log);
            // writeFile writes to a path relative to the current directory, so moving into the
            // temporary project keeps the real MusicData.txt untouched; its two lines name the
            // menu and game background clips.
            Environment.CurrentDirectory = project;
            scene.music.writeFile();
            Assert.Equal(new[] { "m_UIBGM:menu_music", "m_GameBGM:game_music" },
                File.ReadAllLines("Assets/Resources/Audios/MusicData.txt"));
        }
        finally { Environment.CurrentDirectory = cwd; File.Delete(clip); }
    }

    [Fact]
    public void MenuLabelShowsItsKeysTextAtStartAndAfterUpdate()
    {
        Start();
        ULanguageItem label = GameScene.Descendants(scene.root).Single(o => o.name == "StartLabel").GetComponent<ULanguageItem>();
        Text text = label.GetComponent<Text>();
        Assert.Equal("Tap to start", text.text);
        string code = NewCode();
        // The key is the label's English text, so this file gives the label a new value.
        File.WriteAllText(Lang(code), "Tap to start = Tippen");
        try { SetLanguage(code); label.UpdateText(); Assert.Equal("Tippen", text.text); }
        finally { File.Delete(Lang(code)); SetLanguage("en"); }
        // After the switch back to en, UpdateText restores the English text.
        label.UpdateText();
        Assert.Equal("Tap to start", text.text);
    }

    [Fact]
    public void LanguageFileRulesAndTableEdits()
    {
        string code = NewCode();
        // Trace: "a = one = two \r" splits at its first '=' and is trimmed to "one = two";
        // "b=x/ny" turns /n into a newline; the blank line and "novalue" are skipped; the second b
        // is ignored and the first kept; "c= /nz/n " loses the surrounding spaces and the newlines
        // made from /n, leaving "z".
        string body = "a = one = two \r\nb=x/ny\n\nb=second\nnovalue\nc= /nz/n \n";
        File.WriteAllText(Lang(code), body);
        try
        {
            SetLanguage(code);
            // GetText returns the raw file unchanged, line endings included.
            Assert.Equal(body, GetText());
            Assert.Equal(new Dictionary<string, string> { ["a"] = "one = two", ["b"] = "x\ny", ["c"] = "z" }, GetAll());
            Assert.Equal(3, GetCount());
            // AddString keeps an existing key's value and only adds new keys; removing a missing
            // key does nothing, and a missing key reads as an empty string.
            AddString("a", "other");
            AddString("d", "new");
            Assert.Equal("one = two", GetString("a"));
            Assert.Equal("new", GetString("d"));
            RemoveString("d");
            RemoveString("d");
            Assert.False(HasString("d"));
            Assert.Equal("", GetString("d"));
            // With its file gone the code is still recorded, but the table holds English strings
            // and none from the deleted file.
            File.Delete(Lang(code));
            SetLanguage(code);
            Assert.Equal(code, GetLang());
            Assert.Equal("Ads removed!", GetString("AD Clear Success"));
            Assert.False(HasString("a"));
        }
        finally { File.Delete(Lang(code)); SetLanguage("en"); }
    }

    [Fact]
    public void SystemLanguagePicksItsFileAndEachLanguageItsCode()
    {
        SystemLanguage system = Application.systemLanguage;
        File.WriteAllText(Lang("fo"), "Tap to start=Trýst");
        try
        {
            Application.systemLanguage = Faroese;
            // Initialize is private and static; run while the system language is Faroese, it picks
            // fo.txt.
            typeof(ULanguageManager).GetMethod("Initialize", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
            Assert.Equal("fo", GetLang());
            Assert.Equal("Trýst", GetString("Tap to start"));
        }
        finally { Application.systemLanguage = system; File.Delete(Lang("fo")); SetLanguage(English); }
        var codes = Enum.GetValues<SystemLanguage>().ToDictionary(l => l, ULanguageUtil.SystemLanguageToCode);
        Assert.Equal(new[] { "en", "en", "zh_Hans", "zh_Hans", "zh_Hant" },
            new[] { English, Unknown, Chinese, ChineseSimplified, ChineseTraditional }.Select(l => codes[l]));
        // Only two values share a code, Unknown with English and ChineseSimplified with Chinese,
        // so every other language has a code of its own.
        Assert.Equal(codes.Count - 2, codes.Values.Distinct().Count());
    }
}
