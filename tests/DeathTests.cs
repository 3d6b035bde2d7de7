/*
 * Drives the game through deaths, revives, results, the high-score table and the iOS review
 * prompt. The Play base gives every test a fresh start, and the stub SDKs answer what the game
 * asks. The helper properties read the role, rope and panel state. Die holds the press for 0.6 s,
 * releases, then steps frames until the state leaves Running. A test sets a stub answer, such as
 * videoWatched or a server parameter, before the click or Start that reads it.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class DeathTests : Play
{
    ResurrectionUI Revive => ResurrectionUI.instance;
    Transform Role => scene.player.transform;
    bool Rope => scene.player.rope.gameObject.activeSelf;
    bool Shown(string name) => scene.ui.GetPanel(name).activeSelf;
    /// <summary>
    /// The saved list is stored as score_date entries joined by ';', best first, as the top-ten
    /// test expects.
    /// </summary>
    string Saved => PlayerPrefs.GetString("HIGHSCORE", "");
    string Score => ScoreManager.instance.GetScore().ToString();
    void Frame() => scene.Wait(GameScene.FrameTime);
    void Tap() { scene.Down(); scene.Up(); }
    /// <summary>
    /// Stops at the first frame where the state is no longer Running, and gives up after 300 frames
    /// so a role that never dies cannot loop forever.
    /// </summary>
    void Fall() { for (int i = 0; i < 300 && Master.gameState == GameState.Running; i++) Frame(); }
    void Die() { scene.Down(); scene.Wait(0.6f); scene.Up(); Fall(); }
    void Close() => scene.Click("ReviveCloseBtn");
    /// <summary>
    /// The role is pushed 10 units straight up right after the press, so it dies with no distance
    /// run and a score of 0.
    /// </summary>
    void HitCeiling() { scene.Down(); scene.player.m_Controller.Move(Vector3.up * 10); }
    static void Save(float s, string d) => ScoreManager.instance.SaveHighScore(new HighScoreData { m_Score = s, m_Date = d });
    IOSSDKManager Ios => IOSSDKManager.instance;

    // Midway between the walls of the death column, the rope to the upper pivot.
    void Revived()
    {
        // Searches the 50 upper-wall slots for the one active wall at the role's depth, and Single
        // fails unless exactly one matches.
        Vector3 p = Role.position;
        Wall up = Enumerable.Range(0, 50).Select(i => scene.walls.FindWall(i, true)).Single(w => w.gameObject.activeSelf && w.transform.position.z == p.z);
        // The expected x is 0 and y is the midpoint between that upper wall and its lower partner
        // of the same ID.
        Assert.Equal(new Vector3(0, (up.transform.position.y + scene.walls.FindWall(up.ID, false).transform.position.y) / 2, p.z), p);
        Assert.Equal(up.transPivotPoint.position, scene.player.rope.GetPosition(1));
        Assert.True(Rope && !Shown("ResurrectionUI") && DataController.instance.is_Resurrection);
    }

    [Fact]
    public void AWallKillsTheRole()
    {
        // A stored best of 9.5 before Start, so the revive panel's best text should show only its
        // score part.
        PlayerPrefs.SetString("HIGHSCORE", "9.5_20240101");
        Start();
        Assert.Contains("device: vibrate", Log(Die));
        Assert.True(scene.music.m_AudioSource.lastOneShot.name == "dead" && scene.cameraFollow.shakeOffset.magnitude > 0);
        Assert.True(Master.gameState == GameState.DieWaitResurrection && Shown("ResurrectionUI"));
        Assert.False(Rope || Shown("GameUI") || Shown("MainUI"));
        // The current text matches ScoreManager's score, and the best text is the stored 9.5.
        Assert.Equal(Score + " 9.5", Revive.textCurScore.text + " " + Revive.textBestScore.text);
    }

    [Fact]
    public void VideoRevivesBetweenTheDeathWallsOnce()
    {
        Start(); Die();
        // videoWatched is still true from the Play constructor, so the revive succeeds.
        scene.Click("ReviveBtn"); Revived();
        Assert.Equal("Resurrection success", scene.ui.textTip.text);
        // One frame after the revive the game still waits, and only a later tap resumes Running.
        Frame(); Assert.Equal(GameState.DieWaitResurrection, Master.gameState);
        Frame(); Tap();
        Assert.True(Master.gameState == GameState.Running && Shown("GameUI"));
        // The second death of the same run goes straight to the result panel, so a revive is
        // offered once per run.
        Fall();
        Assert.True(Shown("ResultUI") && !Shown("ResurrectionUI"));
        // Restarting clears that limit, and the next run's death offers a revive again.
        scene.Click("RestartBtn"); Frame(); Frame(); Die();
        Assert.True(Shown("ResurrectionUI"));
    }

    [Fact]
    public void CountdownResumesAfterAFailedVideoSkipsEndsLateVideoIgnoredEditorRevives()
    {
        Start(); Die();
        GMGSDK.GMGSDK.videoWatched = false;
        scene.Click("ReviveBtn");
        // The fill drops 0.2 per second, 1 − 2/5 = 0.6, which is a 5 s countdown.
        scene.Wait(2); Assert.Equal(0.6, Revive.imgCountTime.fillAmount, 2);
        scene.Click("ReduceBtn"); scene.Click("ReduceBtn");
        // Each ReduceBtn press takes 0.2 off: 0.6 − 0.4 = 0.2, and one frame's time rounds away.
        Frame(); Assert.Equal(0.2, Revive.imgCountTime.fillAmount, 2);
        // One more second empties the timer, which ends the game with no revive.
        scene.Wait(1);
        Assert.True(Shown("ResultUI") && !Shown("ResurrectionUI") && Master.gameState == GameState.Over);
        Vector3 at = Role.position;
        GMGSDK.GMGSDK.videoWatched = true; // a late answer
        // A watched answer that arrives after Over must not revive, move the role or set the flag.
        Revive.OnClickResurrectionBtn();
        Assert.False(Rope || DataController.instance.is_Resurrection || !at.Equals(Role.position));

        // In the editor a revive succeeds even though the video reports not watched.
        Application.isEditor = true;
        GMGSDK.GMGSDK.videoWatched = false;
        Start(); HitCeiling();
        scene.Click("ReviveBtn"); Revived();
    }

    [Fact]
    public void ResultSavesScoreRestartResets()
    {
        Start(); Die();
        string score = Score;
        // Closing the revive panel asks the ad SDK for position 2.
        Assert.Contains("ads: video at 2", Log(Close));
        Assert.True(Shown("ResultUI") && DataController.instance.m_GameTimes == 1);
        // The saved entry is the score, '_' and today's date as yyyyMMdd.
        Assert.Equal(score + "_" + DateTime.Now.ToString("yyyyMMdd"), Saved);
        Assert.Equal(score + " " + score, ResultUI.instance.textCurScore.text + " " + ResultUI.instance.textBestScore.text);

        scene.Click("RestartBtn"); Assert.True(Shown("MainUI"));
        // After the restart the best shows the saved score, the current score is 0 and 10 upper
        // walls are rebuilt.
        Assert.Equal(score + " 0 10", MainUI.instance.textBestScore.text + " " + Score + " " + scene.walls.transUpWallFather.childCount);
        Assert.Equal("(0.00, 0.00, 0.50) (0.00, 5.00, -9.50)", Role.position + " " + scene.cameraFollow.transform.position);
        Frame(); Frame(); scene.Down();
        Assert.Equal(GameState.Running, Master.gameState);
        scene.Up(); scene.Wait(0.2f);
        // Still at z 0.5 after 0.2 s, so the new run starts from rest and not at the last life's
        // speed.
        Assert.Equal(0.5f, Role.position.z); // from rest, not the last life's speed
    }

    [Fact]
    public void RankShowsScoresBestFirstOrNoData()
    {
        Start();
        // Opening the rank panel asks for the video at position 1.
        Assert.Contains("ads: video at 1", Log(() => scene.Click("RankBtn")));
        Assert.True(Shown("RankUI") && RankUI.instance.objNoDataContent.activeSelf && !RankUI.instance.objRankContent.activeSelf);
        scene.Click("RankCloseBtn");
        Assert.True(Shown("MainUI") && !Shown("RankUI"));

        Save(2, "20240102"); Save(7.5f, "20240103");
        scene.Click("RankBtn");
        // Only active rank rows are read, and they list 7.5 before 2, best first.
        Assert.Equal("False 7.5 20240103 2 20240102", RankUI.instance.objNoDataContent.activeSelf + " " + string.Join(" ", RankUI.instance.m_RankUIItems
            .Where(i => i.gameObject.activeInHierarchy).Select(i => i.textScore.text + " " + i.textDate.text)));
    }

    [Fact]
    public void TenBestAboveZeroKeptForNewStart()
    {
        Start(); HitCeiling(); Close();
        // A zero score shows 0 as best and saves nothing.
        Assert.Equal("0 ", ResultUI.instance.textBestScore.text + " " + Saved);

        // Twelve scores from 0 to 16.5 in step 1.5, saved in mixed order.
        foreach (int i in new[] { 5, 0, 11, 2, 9, 1, 7, 4, 10, 3, 8, 6 }) Save(i * 1.5f, "d" + i);
        // Indices 11 down to 2 give the ten kept entries: 0 and 1.5 fall off the bottom.
        string kept = string.Join(";", Enumerable.Range(2, 10).Reverse().Select(i => i * 1.5f + "_d" + i));
        Assert.Equal(kept, Saved);
        // A new start reads the list back in the same order, and the main best shows its top 16.5.
        Start();
        Assert.Equal("16.5 " + kept, MainUI.instance.textBestScore.text + " " + string.Join(";", ScoreManager.instance.GetHighScoreList().Select(d => d.m_Score + "_" + d.m_Date)));
    }

    [Fact]
    public void ThirdIosStartAsksReviewAtNextResult()
    {
        Application.platform = RuntimePlatform.IPhonePlayer;
        ServerData.parameters["CommentCount"] = "3";
        // With CommentCount 3, the third start sets the flag for a review at the next result.
        Start(); Start(); Start();
        Assert.True(DataController.Is_ShowCommentView);
        Die(); Close();
        // Closing the result after the death asks for the review and clears the flag.
        Assert.False(DataController.Is_ShowCommentView);
        Start();
        // Counts build up over all four starts: the notification status was checked once, and the
        // review got the server's count "3".
        Assert.Equal("1 3", Ios.notificationChecks + " " + Ios.lastCommentCount);
    }

    [Fact]
    public void NoReviewWhenTheServerSaysZero()
    {
        // The Play constructor cleared the server parameters, so no CommentCount is set and no
        // review view is asked for.
        Start(); DataController.instance.ShowCommentView();
        Assert.Null(Ios.lastCommentCount);
    }
}
