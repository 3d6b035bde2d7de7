/*
 * Builds the game's object tree with its root inactive, fills every component's fields, and only
 * then activates the root, so code that runs on activation finds its references set. After that,
 * the scene is driven one fixed frame at a time. Wait runs a number of frames, Down and Up fake a
 * held finger or mouse through the static Input fields, Click calls the first active button with a
 * given name, and Screen prints the visible UI, the game state and the score. Build must run
 * first, because every other member reads the fields it sets, and Screen also reads
 * ScoreManager.instance and Master.gameState.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The host's part: builds what the game's scene holds, with inspector values chosen so a run
/// plays, runs frames and plays the player's fingers.
/// </summary>
public class GameScene
{
    /// <summary>
    /// Each simulated frame advances time by 1/60 s (about 0.0167 s), both in Wait and in the
    /// single frames run by Down and Up.
    /// </summary>
    public const float FrameTime = 1f / 60f;
    /// <summary>
    /// Layer index given to the wall prefabs; Build names it before any wall is made.
    /// </summary>
    const int GroundLayer = 8;

    public GameObject root;
    public DataController data;
    public MusicManager music;
    public WallManager walls;
    public PlayerControl player;
    public CameraFollow cameraFollow;
    public UIManager ui;

    /// <summary>Builds the scene inactive, sets its fields, then activates it (every Awake runs).</summary>
    public static GameScene Build()
    {
        // Writes into the shared static layer-name table, so a lookup of layer 8 by name gives
        // "Ground" for the rest of the run.
        LayerMask.layerNames[GroundLayer] = "Ground";
        GameScene scene = new GameScene();
        scene.root = new GameObject("Scene");
        // The root is deactivated before any component is added, so nothing starts while fields
        // are still unset.
        scene.root.SetActive(false);
        Transform r = scene.root.transform;

        scene.data = Make("DataController", r).AddComponent<DataController>();
        scene.data.m_NoADCharge = 1;
        GameObject musicObj = Make("MusicManager", r);
        scene.music = musicObj.AddComponent<MusicManager>();
        // The AudioSource goes on the same object as MusicManager and is handed to it directly
        // rather than looked up.
        scene.music.m_AudioSource = musicObj.AddComponent<AudioSource>();
        scene.music.m_UIBGM = Resources.Load<AudioClip>("Audios/menu_music");
        scene.music.m_GameBGM = Resources.Load<AudioClip>("Audios/game_music");
        // No reference is kept to these two managers; Screen later reaches the score through
        // ScoreManager.instance, which needs this object to exist.
        Make("ScoreManager", r).AddComponent<ScoreManager>();
        Make("GPVideoManager", r).AddComponent<GPVideoManager>();

        // The role is built before the camera because the camera's target is the role's transform.
        scene.player = BuildRole(r);
        scene.cameraFollow = BuildCamera(r, scene.player.transform);
        scene.walls = BuildWalls(r);
        scene.ui = BuildUI(r);

        scene.root.SetActive(true);
        return scene;
    }

    static PlayerControl BuildRole(Transform r)
    {
        GameObject role = Make("Role", r);
        role.tag = "Player";
        PlayerControl pc = role.AddComponent<PlayerControl>();
        // Read right after AddComponent, so this is the field's own initial value, applied
        // relative to the scene root.
        role.transform.localPosition = pc.m_RoleStartPos;
        pc.m_Controller = role.AddComponent<CharacterController>();
        pc.m_Controller.size = new Vector3(0.6f, 0.6f, 0.6f);
        pc.rope = Make("Rope", role.transform).AddComponent<LineRenderer>();
        // The rope object starts hidden.
        pc.rope.gameObject.SetActive(false);
        pc.objRole = Make("Model", role.transform);
        pc.m_startSpeed = 8;
        pc.accelerate = 10;
        pc.gravity = 25;
        pc.velocity = 6;
        pc.maxAngle = 90;
        pc.m_RopeAnimTime = 0.2f;
        return pc;
    }

    static CameraFollow BuildCamera(Transform r, Transform target)
    {
        GameObject camObj = Make("Main Camera", r);
        CameraFollow follow = camObj.AddComponent<CameraFollow>();
        follow.cam = camObj.AddComponent<Camera>();
        follow.target = target;
        follow.shakeIntensity = 0.5f;
        follow.shakeLength = 0.5f;
        CameraShakeEffects shake = camObj.AddComponent<CameraShakeEffects>();
        // Both curves fall from 1 at time 0 to 0 at time 1; with the straight-line curve used
        // here, Evaluate(0.25) gives 0.75.
        shake.shakeAmplitudeCurve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 0));
        shake.distanceAmplitudeCurve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 0));
        follow.m_CameraShake = shake;
        return follow;
    }

    static WallManager BuildWalls(Transform r)
    {
        WallManager wm = Make("WallManager", r).AddComponent<WallManager>();
        Transform prefabs = Make("Prefabs", r).transform;
        // Keeps the wall and ring templates under an inactive parent, so the templates themselves
        // are inactive in the hierarchy.
        prefabs.gameObject.SetActive(false);
        // The height comes from the WallManager field's initial value, read right after it is
        // added, and the same value sizes both wall templates.
        wm.objUpWallPrefab = WallPrefab("UpWall", prefabs, true, wm.m_WallHeight);
        wm.objDownWallPrefab = WallPrefab("DownWall", prefabs, false, wm.m_WallHeight);

        GameObject ring = Make("ScoreCircle", prefabs);
        ScoreCircle sc = ring.AddComponent<ScoreCircle>();
        BoxCollider trigger = ring.AddComponent<BoxCollider>();
        trigger.isTrigger = true;
        // The trigger is 4 wide, as tall as m_ScreenHeight and 0.2 deep, so a ring spans the full
        // screen height.
        trigger.size = new Vector3(4, wm.m_ScreenHeight, 0.2f);
        sc.m_Animator = ring.AddComponent<Animator>();
        sc.objBigCircle = Make("BigCircle", ring.transform);
        sc.objSmallCirCle = Make("SmallCircle", ring.transform);
        wm.objScoreCircle = ring;

        wm.transPoolFather = Make("Pool", r).transform;
        wm.transUpWallFather = Make("UpWalls", r).transform;
        wm.transDownWallFather = Make("DownWalls", r).transform;
        wm.transScoreCircleFather = Make("ScoreCircles", r).transform;
        wm.objBackGoundWall = Make("BackgroundWall", r);
        wm.m_Colors = new[]
        {
            new Color(0.9f, 0.3f, 0.3f), new Color(0.8f, 0.2f, 0.2f), new Color(0.5f, 0.1f, 0.1f), new Color(1f, 0.8f, 0.8f),
            new Color(0.3f, 0.5f, 0.9f), new Color(0.2f, 0.4f, 0.8f), new Color(0.1f, 0.2f, 0.5f), new Color(0.8f, 0.9f, 1f),
        };
        return wm;
    }

    /// <summary>A wall box on the Ground layer; its pivot sits at the face toward the road.</summary>
    static GameObject WallPrefab(string name, Transform parent, bool isUp, float height)
    {
        GameObject obj = Make(name, parent);
        obj.tag = "Obstacle";
        obj.layer = GroundLayer;
        Wall wall = obj.AddComponent<Wall>();
        wall.isUP = isUp;
        wall.m_WallRender = obj.AddComponent<Renderer>();
        obj.AddComponent<BoxCollider>().size = new Vector3(4, height, 1);
        wall.transPivotPoint = Make("Pivot", obj.transform).transform;
        // Puts the pivot on the inner face. For a height of 10, the upper wall's pivot sits at y =
        // -5 (its bottom) and the lower wall's at y = +5 (its top).
        wall.transPivotPoint.localPosition = new Vector3(0, isUp ? -height / 2 : height / 2, 0);
        return obj;
    }

    static UIManager BuildUI(Transform r)
    {
        GameObject canvas = Make("UI", r);
        UIManager manager = canvas.AddComponent<UIManager>();
        manager.textTip = Make("Tip", canvas.transform).AddComponent<Text>();
        manager.textTip.gameObject.SetActive(false);

        GameObject main = Panel("MainUI", canvas);
        MainUI mainUI = main.AddComponent<MainUI>();
        mainUI.textBestScore = Label("BestScore", main);
        mainUI.objSetContent = Make("SetContent", main.transform);
        Label("SetTitle", mainUI.objSetContent).text = "Settings";
        mainUI.imgMusic = Make("MusicBtn", main.transform).AddComponent<Image>();
        mainUI.m_MusicOnSprite = "Sprites/music_on";
        mainUI.m_MusicOffSprite = "Sprites/music_off";
        // The music image object itself becomes the button, so the same object shows the sprite
        // and takes the click.
        Wire(mainUI.imgMusic.gameObject, mainUI.OnClickMusicBtn);
        mainUI.objNoADsBtn = ButtonObj("NoADsBtn", main, mainUI.OnClickNoAD);
        mainUI.objRecoverBtn = ButtonObj("RecoverBtn", main, mainUI.OnClickRecoverBtn);
        ButtonObj("SetBtn", main, mainUI.OnClickSetBtn);
        ButtonObj("RankBtn", main, mainUI.OnClickRankBtn);
        ButtonObj("BackBtn", main, mainUI.OnClose);
        ULanguageItem label = Make("StartLabel", main.transform).AddComponent<ULanguageItem>();
        label.gameObject.AddComponent<Text>();
        label.key = "Tap to start";
        string placeholder = "file://" + Path.Combine(AppContext.BaseDirectory, "Assets", "Resources", "Sprites", "music_on.png");
        LTAdButton icon = Make("PromoIcon", main.transform).AddComponent<LTAdButton>();
        icon.adPos = LTAdPos.主界面;
        icon.adType = LTADButtonType.按钮跳转;
        icon.icon = icon.banner = placeholder;
        GameObject iconBtn = Make("PromoIconBtn", icon.transform);
        iconBtn.AddComponent<Button>();
        iconBtn.AddComponent<RawImage>();
        Label("PromoTitle", iconBtn);
        LTAdButton more = Make("PromoMore", main.transform).AddComponent<LTAdButton>();
        more.adPos = LTAdPos.主界面;
        more.adType = LTADButtonType.按钮打开界面跳转;
        more.icon = more.banner = placeholder;
        Make("PromoMoreBtn", more.transform).AddComponent<Button>();

        GameObject game = Panel("GameUI", canvas);
        GameUI gameUI = game.AddComponent<GameUI>();
        gameUI.textScore = Label("Score", game);
        gameUI.textUpText = Label("UpText", game);
        // The tween lasts 0.8 s and its completion callback is HideUpText; the text starts hidden
        // until the game shows it.
        gameUI.m_UpTextDTAnim = gameUI.textUpText.gameObject.AddComponent<DOTweenAnimation>();
        gameUI.m_UpTextDTAnim.duration = 0.8f;
        gameUI.m_UpTextDTAnim.onComplete = gameUI.HideUpText;
        gameUI.textUpText.gameObject.SetActive(false);

        GameObject rank = Panel("RankUI", canvas);
        RankUI rankUI = rank.AddComponent<RankUI>();
        rankUI.objRankContent = Make("RankContent", rank.transform);
        rankUI.objNoDataContent = Make("NoData", rank.transform);
        Label("NoDataText", rankUI.objNoDataContent).text = "No data";
        // Five rank rows, named Rank1 to Rank5 with numbered labels, so names stay unique for
        // Click and Screen.
        rankUI.m_RankUIItems = new RankUIItem[5];
        for (int i = 0; i < rankUI.m_RankUIItems.Length; i++)
        {
            RankUIItem item = Make("Rank" + (i + 1), rankUI.objRankContent.transform).AddComponent<RankUIItem>();
            // Each row's content object is the row itself, so hiding the content hides the whole
            // row.
            item.objContent = item.gameObject;
            item.textScore = Label("RankScore" + (i + 1), item.gameObject);
            item.textDate = Label("RankDate" + (i + 1), item.gameObject);
            rankUI.m_RankUIItems[i] = item;
        }
        ButtonObj("RankCloseBtn", rank, rankUI.OnClose);

        GameObject result = Panel("ResultUI", canvas);
        ResultUI resultUI = result.AddComponent<ResultUI>();
        resultUI.textCurScore = Label("CurScore", result);
        resultUI.textBestScore = Label("BestScore", result);
        ButtonObj("RestartBtn", result, resultUI.OnClickReStartBtn);

        GameObject revive = Panel("ResurrectionUI", canvas);
        ResurrectionUI reviveUI = revive.AddComponent<ResurrectionUI>();
        reviveUI.imgCountTime = Make("CountDown", revive.transform).AddComponent<Image>();
        reviveUI.textCurScore = Label("CurScore", revive);
        reviveUI.textBestScore = Label("BestScore", revive);
        ButtonObj("ReviveBtn", revive, reviveUI.OnClickResurrectionBtn);
        ButtonObj("ReduceBtn", revive, reviveUI.OnClickReduceWaitTime);
        ButtonObj("ReviveCloseBtn", revive, reviveUI.OnClose);

        // The panel's name comes from LTAdDetailUI.NAME, so UIManager.GetPanel, which matches
        // children by name, can find it.
        GameObject detail = Panel(LTAdDetailUI.NAME, canvas);
        LTAdDetailUI detailUI = detail.AddComponent<LTAdDetailUI>();
        detailUI.imgBG = Make("DetailImage", detail.transform).AddComponent<RawImage>();
        detailUI.textDescribe = Label("DetailTitle", detail);
        detailUI.img = placeholder;
        ButtonObj("DetailAdBtn", detail, detailUI.OnClickAdButton);
        ButtonObj("DetailCloseBtn", detail, detailUI.OnClose);
        return manager;
    }

    public static GameObject Make(string name, Transform parent)
    {
        GameObject obj = new GameObject(name);
        obj.transform.parent = parent;
        return obj;
    }

    static GameObject Panel(string name, GameObject canvas)
    {
        GameObject panel = Make(name, canvas.transform);
        // Every panel starts hidden; it appears only when UIManager.ShowPanel activates it by
        // name.
        panel.SetActive(false);
        return panel;
    }

    static Text Label(string name, GameObject parent)
    {
        return Make(name, parent.transform).AddComponent<Text>();
    }

    static GameObject ButtonObj(string name, GameObject parent, Action onClick)
    {
        GameObject obj = Make(name, parent.transform);
        Wire(obj, onClick);
        return obj;
    }

    /// <summary>What the button's OnClick entry in the scene does.</summary>
    static void Wire(GameObject obj, Action onClick)
    {
        // Adds a Button and registers the action as its click listener; Click later fires it
        // through onClick.Invoke.
        obj.AddComponent<Button>().onClick.AddListener(onClick);
    }

    public void Wait(float seconds)
    {
        // Frame count is ceil(seconds / FrameTime - 0.001). One second gives ceil(59.999) = 60
        // frames and 0.5 s gives 30, so the small offset stops rounding error from adding an extra
        // frame. Zero or negative seconds give no frames.
        for (int i = 0; i < Mathf.CeilToInt(seconds / FrameTime - 0.001f); i++) PlayerLoop.RunFrame(FrameTime);
    }

    /// <summary>A finger on the screen (the mouse in the editor build), held from now on.</summary>
    public void Down()
    {
        // The first frame sees both a fresh press and a held button, plus one touch in its Began
        // phase.
        Input.mouseButtonDown = Input.mouseButtonHeld = true;
        Input.touches.Clear();
        Input.touches.Add(new Touch { phase = TouchPhase.Began, position = new Vector2(200, 400) });
        // Exactly one frame runs with the press in its starting state.
        PlayerLoop.RunFrame(FrameTime);
        Input.mouseButtonDown = false;
        // After that frame, the press becomes held: mouseButtonDown is cleared and the touch turns
        // Stationary at the same point. This persists through later Wait frames until Up is
        // called.
        Input.touches[0] = new Touch { phase = TouchPhase.Stationary, position = new Vector2(200, 400) };
    }

    public void Up()
    {
        // Release is shown as no touch at all, with no Ended phase, for one frame.
        Input.mouseButtonDown = Input.mouseButtonHeld = false;
        Input.touches.Clear();
        PlayerLoop.RunFrame(FrameTime);
    }

    /// <summary>Invokes the active button of that name; false when there is none.</summary>
    public bool Click(string name)
    {
        // Searches depth-first from the root, including the root itself. Objects with the right
        // name but no Button are skipped, and among several active buttons with the same name, the
        // first in tree order wins.
        Button button = Descendants(root).Where(o => o.name == name && o.activeInHierarchy)
            .Select(o => o.GetComponent<Button>()).FirstOrDefault(b => b != null);
        if (button == null) return false;
        button.onClick.Invoke();
        return true;
    }

    public static IEnumerable<GameObject> Descendants(GameObject obj)
    {
        // Yields the object first, then each child's subtree in child order; inactive objects are
        // included, so callers filter.
        yield return obj;
        for (int i = 0; i < obj.transform.childCount; i++)
        {
            foreach (GameObject child in Descendants(obj.transform.GetChild(i).gameObject)) yield return child;
        }
    }

    /// <summary>The shown panels with what they show, the tip, the state, the role and the score.</summary>
    public string Screen()
    {
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < ui.transform.childCount; i++)
        {
            GameObject panel = ui.transform.GetChild(i).gameObject;
            // Only active direct children of the UI object count as panels; the tip is left out
            // here and printed separately below.
            if (!panel.activeSelf || panel == ui.textTip.gameObject) continue;
            sb.Append("[" + panel.name + "]");
            // Skip(1) drops the panel itself. Its active descendants are printed in tree order.
            foreach (GameObject o in Descendants(panel).Skip(1).Where(o => o.activeInHierarchy))
            {
                Text text = o.GetComponent<Text>();
                Image image = o.GetComponent<Image>();
                RawImage raw = o.GetComponent<RawImage>();
                // Text beats Image, Image beats RawImage, and a bare Button prints only its name.
                // An image prints its sprite name, and its fill when that is below 1, as in
                // CountDown=<name fill 0.40>.
                if (text != null) sb.Append(" " + o.name + "=\"" + text.text + "\"");
                else if (image != null) sb.Append(" " + o.name + "=<" + (image.sprite != null ? image.sprite.name : "") + (image.fillAmount < 1 ? " fill " + image.fillAmount.ToString("F2") : "") + ">");
                else if (raw != null) sb.Append(" " + o.name + "=<" + (raw.texture != null ? "image" : "none") + ">");
                else if (o.GetComponent<Button>() != null) sb.Append(" " + o.name);
            }
            sb.AppendLine();
        }
        if (ui.textTip.gameObject.activeSelf) sb.AppendLine("tip: " + ui.textTip.text);
        // The role's position is printed through Vector3.ToString, to two decimals.
        sb.Append("state: " + Master.gameState + "  role: " + player.transform.position + "  score: " + ScoreManager.instance.GetScore());
        return sb.ToString();
    }
}
