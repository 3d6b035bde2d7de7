/*
 * Checks the run itself: a tap starting it, the rope's cast and swing, release speeds, the wall
 * tunnel's growth and colours, road limits, scoring and the camera. Run disables the character
 * controller, so positions set by Go are not changed by collisions. Go places the role and then
 * runs one frame so updates that depend on position take effect. Hang moves the first ten wall
 * pairs to fixed heights so the rope's target is known.
 */
using System;
using UnityEngine;
using Xunit;

public class PlayTests : Play
{
    const float F = GameScene.FrameTime;
    Transform Role => scene.player.transform;
    GameObject Rope => scene.player.rope.gameObject;
    Color[] C => scene.walls.m_Colors;
    Color Wall(int slot) => scene.walls.FindWall(slot, true).m_WallRender.material.color;
    void Near(Vector3 a, Vector3 b) => Assert.True(Vector3.Distance(a, b) < 0.01f);
    CharacterController Cc => scene.player.m_Controller;
    /// <summary>
    /// Banner requests and resumes both count as asking for a banner.
    /// </summary>
    int Asked => GMGSDK.GMGSDK.bannerRequests + GMGSDK.GMGSDK.bannerResumes;
    void Go(float z) { Role.position = new Vector3(0, 0, z); scene.Wait(F); }
    /// <summary>
    /// The z change over one frame divided by F, in units per second.
    /// </summary>
    float Speed(Action frame) { float z = Role.position.z; frame(); return (Role.position.z - z) / F; }
    void Run() { Start(); scene.Down(); Cc.enabled = false; }

    void Hang()
    {
        Start();
        // Even i moves upper slot i/2, odd i moves lower slot i/2, and each pair sits at depth
        // equal to its slot.
        for (int i = 0; i < 20; i++) // wall faces at 3.2 and -3: the 45° ray meets column 4
            scene.walls.FindWall(i / 2, i % 2 == 0).transform.localPosition = new Vector3(0, i % 2 == 0 ? 8.2f : -8, i / 2);
    }

    [Fact]
    public void TapStartsARunByTouchOrMouse()
    {
        // Both input paths are covered: the editor flag selects mouse input, its absence selects
        // touch.
        foreach (bool editor in new[] { false, true })
        {
            Application.isEditor = editor;
            Start();
            int asked = Asked;
            scene.Down();
            Assert.False(scene.ui.GetPanel("MainUI").activeSelf);
            Assert.True(scene.ui.GetPanel("GameUI").activeSelf && Rope.activeSelf);
            Assert.Equal(GameState.Running, Master.gameState);
            Assert.Equal("game_music", scene.music.m_AudioSource.clip.name);
            // Starting a run asks for a banner, by a new request or a resume.
            Assert.True(Asked > asked);
            scene.Up();
            Assert.False(Rope.activeSelf);
            scene.Wait(0.2f);
            Assert.Equal(0.5f, Role.position.z); // released before the rope attached: falls from rest
        }
    }

    [Fact]
    public void RopeGrowsToTheWallAheadAndSwingsForward()
    {
        Hang();
        var P = new Vector3(0, 3.2f, 4);
        float len = Vector3.Distance(Role.position, P);
        scene.Down();
        Assert.Equal("rope", scene.music.m_AudioSource.lastOneShot.name);
        // Right after the press the rope's end lies short of the pivot, so it grows over the next
        // frames.
        Assert.InRange(Vector3.Distance(scene.player.rope.GetPosition(1), P), 0.1f, len - 0.1f);
        scene.Wait(0.5f);
        Near(P, scene.player.rope.GetPosition(1));
        // Once attached, the role stays at the press-time distance from the pivot, to 2 decimals.
        Assert.Equal(len, Vector3.Distance(Role.position, P), 2);
        float z = Role.position.z;
        Assert.True(z > 2);
        scene.Up();
        scene.Wait(0.1f);
        // After release the role keeps moving forward by more than 0.5 in 0.1 s.
        Assert.True(Role.position.z > z + 0.5f);
    }

    [Fact]
    public void AMissLogsAndFiresAgainWhileHeld()
    {
        Start();
        var walls = scene.walls.transUpWallFather.gameObject;
        walls.SetActive(false);
        // With the upper walls inactive the cast hits nothing: a miss is logged, no rope appears
        // and the role stays at its start.
        Assert.Contains("射线未打到墙壁上", Log(() => { scene.Down(); scene.Wait(0.3f); }));
        Assert.False(Rope.activeSelf);
        Near(scene.player.m_RoleStartPos, Role.position);
        walls.SetActive(true);
        // The press is still held, so with the walls back the next frame casts and attaches.
        scene.Wait(F);
        Assert.True(Rope.activeSelf);
    }

    [Fact]
    public void ReleaseSpeedFollowsTheFallStyle()
    {
        var dz = new float[3];
        float swing = 0;
        for (int s = 0; s < 3; s++)
        {
            Hang();
            scene.player.fallForwardSpeedStyle = (PlayerControl.FallForwrdSpeedStyle)s;
            scene.Down();
            scene.Wait(0.4f);
            // Swing speed is measured over one held frame, then the speed over the release frame
            // for each of the three styles.
            swing = Speed(() => scene.Wait(F));
            dz[s] = Speed(scene.Up);
        }
        // Style 0 keeps the swing speed within 0.3, style 1 uses 6, and style 2 adds 6 to style
        // 0's speed.
        Assert.Equal(swing, dz[0], 0.3f);
        Assert.Equal(6, dz[1], 3); // the scene's velocity
        Assert.Equal(6 + dz[0], dz[2], 3);
    }

    [Fact]
    public void TunnelGrowsWithTravelAndWrapsColours()
    {
        Run();
        Go(90.5f);
        var w = scene.walls;
        var rings = w.transScoreCircleFather;
        // At z 90.5 the wall count reads 100 and the background wall follows the role's z.
        Assert.Equal(new[] { 100, 90.5f }, new[] { w.cur_WallCount, w.objBackGoundWall.transform.position.z });
        Assert.Equal(new[] { 40f, 80f, 2 }, new[] { rings.GetChild(0).position.z, rings.GetChild(1).position.z, rings.childCount });
        // Slot 0 takes colour 4 while slots 1 and 49 take colour 5.
        Assert.Equal(new[] { C[4], C[5], C[5] }, new[] { Wall(0), Wall(1), Wall(49) });
        scene.Wait(0.5f);
        Assert.InRange(RenderSettings.fogColor.r, 0.88f, 0.92f); // half of 1 to 0.8
        scene.Wait(0.6f);
        // After 1.1 s the fog has fully reached colour 7.
        Assert.Equal(C[7], RenderSettings.fogColor);
        Go(110.5f); // both indices wrap
        scene.Wait(1.1f);
        Assert.Equal(new[] { C[3], C[0], C[1], C[5] }, new[] { RenderSettings.fogColor, Wall(0), Wall(1), Wall(49) });
    }

    [Fact]
    public void RoadLimitsAddUpAndLeaveTheRoadOpen()
    {
        Run();
        var w = scene.walls;
        var seen = new int[3];
        // A thousand one-unit steps count, for each, whether the road tendency fell, held or rose.
        for (int i = 1; i <= 1000; i++)
        {
            float t = w.m_RoadTendencyPosY;
            Go(0.5f + i);
            seen[Math.Sign(w.m_RoadTendencyPosY - t) + 1]++;
            // For every step the two wall limits plus the road width add up to the screen height.
            Assert.Equal(w.m_ScreenHeight, w.m_UpWallMaxLimit + w.m_DownWallMaxLimit + w.m_RoadWidth, 4);
            int slot = (i + 9) % 50; // faces 4 to 11 apart, centres 10 more
            Assert.InRange(w.FindWall(slot, true).transform.position.y - w.FindWall(slot, false).transform.position.y, 14f, 21f);
        }
        // Every one of the three outcomes must occur at least once.
        Assert.DoesNotContain(0, seen);
    }

    [Fact]
    public void ScoreAddsDistanceAndRingsShowingEachGain()
    {
        Run();
        Go(31.5f);
        var ring = scene.walls.transScoreCircleFather.GetChild(0).GetComponent<ScoreCircle>();
        // The ring is moved to x 9, depth −0.5, and the role passes through it from −1.5 with a
        // 2-unit forward move.
        ring.transform.position = new Vector3(9, 0, -0.5f);
        var text = GameUI.instance.textUpText;
        var shown = "";
        foreach (float dy in new[] { 0, 0.4f, -1, 0, 2, 0 })
        {
            Role.position = new Vector3(9, dy, -1.5f);
            Cc.enabled = true;
            Cc.Move(Vector3.forward * 2);
            Cc.enabled = false;
            shown += text.gameObject.activeSelf ? text.text : "-";
            scene.Wait(0.85f);
            Assert.False(text.gameObject.activeSelf);
        }
        // Offsets 0, 0.4, −1, 0, 2 and 0 show +2, +3, +1, +2, nothing and +2, and each text hides
        // again within 0.85 s.
        Assert.Equal("+2+3+1+2-+2", shown);
        Assert.False(ring.objBigCircle.activeSelf);
        Go(123.9f);
        // Travel to z 123.9 plus the ring gains gives a score of 22.3, shown with one decimal.
        Assert.Equal(22.3f, ScoreManager.instance.GetScore());
        Assert.Equal(22.3f.ToString("N1"), GameUI.instance.textScore.text);
    }

    [Fact]
    public void CameraStartsBehindFollowsAndShakesByItsCurve()
    {
        Run();
        var cam = scene.cameraFollow;
        Near(new Vector3(0, 5, -9.5f), cam.transform.position);
        Role.position = new Vector3(0, 1, 20.5f);
        scene.Wait(3);
        // The camera keeps a (0, 5, −10) offset: the role at (0, 0, 0.5) gives (0, 5, −9.5), and
        // at (0, 1, 20.5) it gives (0, 6, 10.5).
        Near(new Vector3(0, 6, 10.5f), cam.transform.position);
        cam.m_CameraShake.shakeAmplitudeCurve = new AnimationCurve(new Keyframe(0.5f, 0), new Keyframe(0.6f, 1));
        cam.ShakeCamera(); // for 0.5 s
        // Checks come at 0.18, 0.36 and 0.54 s and expect off, on, off; the last check is past the
        // 0.5 s shake.
        foreach (bool on in new[] { false, true, false })
        {
            scene.Wait(0.18f);
            Assert.Equal(on, cam.shakeOffset.magnitude > 0);
        }
    }
}
