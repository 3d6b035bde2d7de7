/*
 * Drives a swinging player. A press fires a rope along a fixed upward-forward ray to a wall's
 * pivot, and the rope visibly extends over m_RopeAnimTime. The player then swings on an arc with
 * constant acceleration, and release starts a ballistic fall using the swing speed. Update reads
 * the mouse in the editor and a single touch on devices, skips presses over UI buttons, and
 * advances swing, fall and rope animation while gameState is Running. curState moves None →
 * 下落并发射绳子 → 单摆 → 下落, and hitting an Obstacle ends the run, keeping the wall pair for Resurrection.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using Howin;

public class PlayerControl : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; ScoreManager and ScoreCircle read the player's position through it.
    /// </summary>
    public static PlayerControl self;
    /// <summary>
    /// 角色初始位置
    /// </summary>
    public Vector3 m_RoleStartPos = new Vector3(0,0,0.5f);
    /// <summary>
    ///固定向上前方发射射线的角度 
    /// </summary>
    [HowinInspectorLabel("固定向上前方发射射线的角度")]
    public float m_RayAngle = 45;
    /// <summary>
    /// Arc speed at the start of a swing. When accelerate is 0 it is the constant swing speed.
    /// </summary>
    [HowinInspectorLabel("单摆初速度")]
    public float m_startSpeed = 200;
    /// <summary>
    /// 相机变化时间
    /// </summary>
    [HowinInspectorLabel("相机变化时间")]
    public float cameraTime = 2;
    #region 绳子伸往圆心的动画
    /// <summary>
    /// 绳子到达圆心的时间
    /// </summary>
    [HowinInspectorLabel("绳子到达圆心的时间")]
    public float m_RopeAnimTime = 0.5f;
    /// <summary>
    /// 当前动画时间
    /// </summary>
    float i_RopeAnimTime = 0;
    /// <summary>
    /// 是否正在播放动画
    /// </summary>
    bool is_ShowRopeAnim = false;
    /// <summary>
    /// 是否为第一次动画
    /// </summary>
    bool is_FirstRopeAnim = true;
    #endregion
    #region 方法参数
    public Transform tr;
    public GameObject objRole;
    public CharacterController m_Controller;
    /// <summary>
    /// Built once in Initialize in world space, so the rope ray does not turn with the player.
    /// </summary>
    Vector3 m_RayDirection;
    /// <summary>
    /// 角色状态
    /// </summary>
    public enum RoleState
    {
        None,       //无状态
        下落并发射绳子, //下落并发射绳子状态
        单摆,         //摆动状态
        下落,         //下落状态
    }

    /// <summary>
    /// 下落时，向前移动速度取值方式枚举
    /// </summary>
    public enum FallForwrdSpeedStyle
    {
        分速度, //取摆动时玩家的obj在该处的速度的分速度
        自定义主角速度,
        自定义主角速度加分速度
    }

    /// <summary>
    /// 摆绳加速度
    /// </summary>
    [HowinInspectorLabel("单摆加速度")]
    public float accelerate;

    [HowinInspectorLabel("下落向前方向速度方式")]
    public FallForwrdSpeedStyle fallForwardSpeedStyle;

    [HowinInspectorLabel("自定义下落向前速度")]
    public float velocity;

    [HowinInspectorLabel("单摆最大角度")]
    public float maxAngle;
    /// <summary>
    /// 重力加速度
    /// </summary>
    [HowinInspectorLabel("下落加速度")]
    public float gravity;

    /// <summary>
    /// 是否按住按键
    /// </summary>
    public bool isPressed;
    /// <summary>
    /// 摆绳
    /// </summary>
    public LineRenderer rope;

    /// <summary>
    /// 摆绳的固定点
    /// </summary>
    Vector3 ropeTopPoint;
    /// <summary>
    /// 单摆加速段的弧长
    /// </summary>
    float arcLength;
    Vector3 m_RopeDirection;
    Vector3 m_RopeEndPos;
    /// <summary>
    /// Time the swing spends accelerating from its start point to the lowest point, set by
    /// StartSwing.
    /// </summary>
    float accTime;
    /// <summary>
    /// 摆动时玩家的obj在该处的最大速度
    /// </summary>
    float maxSpeed;

    /// <summary>
    /// Seconds since StartSwing, advanced by UpdateSwing and passed to PendulumMotion.
    /// </summary>
    float curTime;
    /// <summary>
    /// 绳子长度
    /// </summary>
    float length;

    /// <summary>
    /// Unit vector from player to pivot at swing start; PendulumMotion rotates its negation.
    /// </summary>
    Vector3 startDir;
    float accAngle;

    /// <summary>
    /// Degrees swung so far, written each swing frame and read by InitFall on release.
    /// </summary>
    float curAngle;
    float lastSpeed;
    #endregion

    RoleState curState;

    /// <summary>
    /// Walls of the gap the player died in, set by OnControllerColliderHit and used by Resurrection
    /// to place the player between them.
    /// </summary>
    Wall m_DeathUpWall;
    Wall m_DeathDownWall;

    void Awake()
    {
        self = this;
        tr = transform;
    }

    void Start()
    {
        Initialize();
        Master.gameState = GameState.Start;
    }
    /// <summary>
    /// 更新触碰屏幕
    /// </summary>
    void Update()
    {
        // In the editor the mouse stands in for one touch; -1 is the mouse pointer id for
        // IsPointerOverGameObject.
        if (Application.isEditor)   //编辑器
        {
            if (Master.gameState == GameState.Start)
            {
                if (Input.GetMouseButtonDown(0))    //按下
                {
                    if (!CheckUIEventSystem(Input.mousePosition, -1))
                    {
                        MainUI.OnClickStart();
                    }
                }
            }

            if (Master.gameState == GameState.Running)
            {
                // The Button check wraps press, hold and release alike, so none of them is handled
                // while the pointer is over a button.
                if (!CheckUIEventSystem(Input.mousePosition, -1))
                {
                    if (Input.GetMouseButtonDown(0))    //按下
                    {
                        isPressed = true;
                        ShowRopeAnim();
                    }
                    else if (Input.GetMouseButton(0))   //按住
                    {
                        if (isPressed)
                        {
                            ShowRopeAnim();
                        }
                    }
                    else
                    {
                        // Every frame with the button up counts as a release, so OnPendulumEnd
                        // runs on each idle frame and keeps curState at 下落.
                        OnPendulumEnd(true);
                        is_ShowRopeAnim = false;
                        is_FirstRopeAnim = false;
                    }
                }
            }
        }
        else //真机
        {
            if (Master.gameState == GameState.Start)
            {
                // Only exactly one touch can start the game.
                if (Input.touchCount == 1)    //按下
                {
                    Touch touch = Input.GetTouch(0);    //触摸量
                    if (!CheckUIEventSystem(touch.position, touch.fingerId))
                    {
                        if (touch.phase == TouchPhase.Began)
                        {
                            MainUI.OnClickStart();
                        }
                    }
                }
            }

            if (Master.gameState == GameState.Running)
            {
                if (Input.touchCount == 1)    //按下
                {
                    Touch touch = Input.GetTouch(0);    //触摸量
                    if (!CheckUIEventSystem(touch.position, touch.fingerId))
                    {
                        if (touch.phase == TouchPhase.Began)
                        {
                            isPressed = true;
                            ShowRopeAnim();
                        }
                        else if (isPressed)   //按住
                        {
                            ShowRopeAnim();
                        }
                    }
                }
                else
                {
                    // No touches, or two or more, count as a release.
                    OnPendulumEnd(true);
                    is_ShowRopeAnim = false;
                    is_FirstRopeAnim = false;
                }
            }
        }

        // UpdateSwing runs before UpdateShowRopeAnim. A swing started when the rope reaches the
        // pivot therefore moves the player from the next frame on.
        if (Master.gameState == GameState.Running)
        {
            UpdateSwing();
            UpdateShowRopeAnim();
        }
    }

    /// <summary>
    /// 初始化
    /// </summary>
    void Initialize()
    {
        // Rotating world up by m_RayAngle about world right tilts it toward +Z; at 45 degrees the
        // ray is (0, 0.707, 0.707).
        m_RayDirection = Quaternion.AngleAxis(m_RayAngle, Vector3.right) * Vector3.up;
        curState = RoleState.None;
    }

    /// <summary>
    /// 开始摆动
    /// </summary>
    public void StartSwing()
    {
        //这几行代码在每次开始摆动时需要重新计算一次
        curTime = 0;
        curState = RoleState.单摆;
        //绳子长度
        length = Vector3.Distance(tr.position, ropeTopPoint);
        //单摆初始位置单位向量
        startDir = (ropeTopPoint - tr.position).normalized;
        //Vecotr3.Dot():向量的点乘，可求出两个向量的夹角
        //这里是求出了中间位置工作单位向量与起始位置单位向量的夹角角度
        float angle = Vector3.Dot(Vector3.up, startDir);
        // The dot of two unit vectors is the cosine of their angle, so this is the rope's angle
        // from vertical, the arc left to the lowest point. The arc length is that angle in radians
        // times the rope length: 30 degrees on a rope of 10 gives about 5.236.
        accAngle = Mathf.Acos(angle) * Mathf.Rad2Deg;
        //单摆加速段需要走的弧长
        arcLength = accAngle * Mathf.PI * length / 180;
        //单摆加速段的时间
        if (accelerate == 0) //0作为除数会导致报错
        {
            accTime = arcLength / m_startSpeed;
        }
        else
        {
            // Positive root of s = v0*t + a*t*t/2. With v0 2, a 10 and s 5.236 this gives about
            // 0.843 s, and maxSpeed becomes 2 + 10*0.843 ≈ 10.43 at the lowest point.
            accTime = (-m_startSpeed + Mathf.Sqrt(m_startSpeed * m_startSpeed + 2 * accelerate * arcLength)) / accelerate;
        }
        //单摆摆动的最大速度
        maxSpeed = m_startSpeed + accelerate * accTime;
    }
    /// <summary>
    /// 显示绳子的动画并判断射线碰撞到的地面
    /// </summary>
    void ShowRopeAnim()
    {
        //需要保证玩家单摆下落时按住不会再次发射射线
        if ((curState == RoleState.单摆) || (curState == RoleState.下落并发射绳子))
        {
            return;
        }

        //播放脚本显示绳子的声音
        MusicManager.instance.PlayShowRope();

        //射线照到到的物体
        RaycastHit hitInfo;

        Wall m_wall;
        // Only Ground-layer colliders within 100 units count. The hit must have a Wall in its
        // parents, and that wall's pivot, not the hit point, becomes the rope anchor.
        int layerMask = 1 << LayerMask.NameToLayer("Ground");
        //Physics.Raycast为射线检测函数,射线长度值为100,射线的RaycastHit值为hitInfo
        if (Physics.Raycast(tr.position, m_RayDirection, out hitInfo, 100, layerMask))
        {
            //获取平台脚本
            m_wall = hitInfo.collider.GetComponentInParent<Wall>();
            //将枢纽位置付给摆绳的终点
            ropeTopPoint = m_wall.transPivotPoint.position;

            // Restarting the timer makes each new rope grow out from the player again.
            i_RopeAnimTime = 0;
            //打开绳子
            rope.gameObject.SetActive(true);
            curState = RoleState.下落并发射绳子;
            //打开绳子伸往圆心的动画
            is_ShowRopeAnim = true;
        }
        else
        {
            Debug.LogError("射线未打到墙壁上！");
        }

    }

    /// <summary>
    /// 开始摆绳动画
    /// </summary>
    void UpdateShowRopeAnim()
    {
        if (is_ShowRopeAnim)
        {
            //绳子的起始位置是角色位置
            rope.SetPosition(0, tr.position);
            i_RopeAnimTime += Time.deltaTime;
            // The tip moves linearly toward the pivot: with m_RopeAnimTime 0.5 it is halfway after
            // 0.25 s. Direction and distance are recomputed every frame because the player may
            // still be falling.
            if (i_RopeAnimTime <= m_RopeAnimTime)
            {
                m_RopeDirection = (ropeTopPoint - tr.position).normalized;
                m_RopeEndPos = tr.position + m_RopeDirection * (i_RopeAnimTime / m_RopeAnimTime) * Vector3.Distance(ropeTopPoint, tr.position);

                rope.SetPosition(1, m_RopeEndPos);
            }
            else
            {
                // Snapping to the pivot absorbs the last frame's overshoot before the swing
                // begins.
                rope.SetPosition(1, ropeTopPoint);
                is_ShowRopeAnim = false;
                StartSwing();
                // Once cleared, later rope extensions keep the player falling in UpdateSwing.
                is_FirstRopeAnim = false;
            }
        }
    }
    /// <summary>
    /// 隐藏绳子
    /// </summary>
    void HideRope()
    {
        rope.gameObject.SetActive(false);
    }

    /// <summary>
    /// 单摆更新
    /// </summary>
    void UpdateSwing()
    {
        if (curState == RoleState.单摆)
        {
            curTime += Time.deltaTime;
            PendulumMotion(curTime);
        }
        else if ((curState == RoleState.下落) || (curState == RoleState.下落并发射绳子 && (!is_FirstRopeAnim)))
        {
            // During the very first rope extension the player hangs still; during later ones the
            // fall continues until the swing begins.
            UpdateFall();
        }
    }
    /// <summary>
    /// 绳子释放后角色下落
    /// </summary>
    void UpdateFall()
    {
        //减去重力值,直接给予玩家刚体速度(速度=速度-加速度)
        float velocityUp = curFallStartSpeed * Time.deltaTime - 0.5f * gravity * Time.deltaTime * Time.deltaTime;
        // Velocity drops only after the frame's displacement used the old value. With v 5, g 10
        // and dt 0.02 the player rises 0.098 and v becomes 4.8.
        curFallStartSpeed -= gravity * Time.deltaTime;

        // Horizontal speed stays constant for the whole fall.
        float distanceHorizontal = curFallVelocity * Time.deltaTime;
        m_Controller.Move(Vector3.up * velocityUp + tr.forward * distanceHorizontal);
    }
    /// <summary>
    /// 下降初始速度
    /// </summary>
    float curFallStartSpeed;

    /// <summary>
    /// 水平速度
    /// </summary>
    float curFallVelocity;
    /// <summary>
    /// 初始化下落速度
    /// </summary>
    void InitFall()
    {
        //当前转过的弧长
        float curArcLength = curAngle * Mathf.PI * length / 180;
        //判断当前弧长是否在加速段内
        if (curArcLength <= arcLength)
        {
            // In the accelerating part v*v = v0*v0 + 2*a*s; past the lowest point the speed falls
            // back from maxSpeed at the same rate.
            lastSpeed = Mathf.Sqrt(m_startSpeed * m_startSpeed + 2 * accelerate * curArcLength);
        }
        else
        {
            lastSpeed = Mathf.Sqrt(maxSpeed * maxSpeed - 2 * accelerate * (curArcLength - arcLength));
        }

        //向上速度为玩家刚体的速度与世界坐标系Y轴的夹角(来计算出响应的速度)
        curFallStartSpeed = Vector3.Dot(Vector3.up, objRole.transform.forward * lastSpeed);
        //水平速度为玩家刚体的速度在前进方向上的分量
        float angleHorizontal = Vector3.Dot(tr.forward, objRole.transform.forward * lastSpeed);

        // Both projections use objRole's forward, which PendulumMotion keeps along the swing
        // tangent, so they split the release speed into vertical and forward parts. The style then
        // chooses the forward speed for the fall.
        if (fallForwardSpeedStyle == FallForwrdSpeedStyle.分速度)
        {
            curFallVelocity = angleHorizontal;
        }
        else if (fallForwardSpeedStyle == FallForwrdSpeedStyle.自定义主角速度)
        {
            curFallVelocity = velocity;
        }
        else if (fallForwardSpeedStyle == FallForwrdSpeedStyle.自定义主角速度加分速度)
        {
            curFallVelocity = velocity + angleHorizontal;
        }
    }
    /// <summary>
    /// 玩家单摆公式(运动位移走的弧度)
    /// time结构体(当前的时间)
    /// </summary>
    /// <param name="time"></param>
    void PendulumMotion(float time)
    {
        // Time is split at accTime: the first part accelerates from m_startSpeed and the rest
        // decelerates from maxSpeed.
        float accTime1 = time < accTime ? time : accTime;       //单摆加速时间
        float moveTime = time > accTime ? time - accTime : 0;   //减速运动时间
        //s=(v0*t)+((at*t)/2)表示匀加速运动
        float distance = m_startSpeed * accTime1 + 0.5f * accelerate * accTime1 * accTime1 + maxSpeed * moveTime - 0.5f * accelerate * moveTime * moveTime;
        //绕固定点转过角度
        curAngle = distance * 180 / (Mathf.PI * length);
        //计算玩家的位置
        Vector3 dir = Quaternion.AngleAxis(-curAngle, tr.right) * -startDir;
        // -startDir points from pivot to player at swing start. Rotating it by -curAngle about
        // tr.right carries it along the arc, with curAngle equal to distance/length in radians.
        // For positive accelerate the distance peaks at moveTime = maxSpeed/accelerate and then
        // shrinks, so a held swing comes back.
        Vector3 pos = ropeTopPoint + dir * length;
        //玩家按单摆计算好的位置摆动
        m_Controller.Move(pos - tr.position);
        //设置绳子的坐标
        rope.SetPosition(0, tr.position);
        // objRole is then turned so its up runs along the rope to the pivot and its forward along
        // the tangent, which InitFall relies on.
        rope.SetPosition(1, ropeTopPoint);
        //设置玩家单摆时自身的旋转坐标系方向，使其始终朝向单摆方向
        objRole.transform.rotation = Quaternion.LookRotation(Vector3.Cross(tr.right, -dir), -dir);
    }

    /// <summary>
    /// Called every frame without input. InitFall runs only when leaving a swing. Otherwise the
    /// fall keeps its current speeds, so a still-extending first rope falls from rest.
    /// </summary>
    public void OnPendulumEnd(bool isReleased)
    {
        if (curState == RoleState.单摆)
        {
            InitFall();
        }

        HideRope();
        curState = RoleState.下落;
        isPressed = false;
    }

    /// <summary>
    /// Fires for colliders touched during CharacterController.Move, in swings and falls alike; only
    /// Obstacle-tagged ones end the run.
    /// </summary>
    public void OnControllerColliderHit(ControllerColliderHit hit)
    {
        //能触发的物体的Tag为Obstacle
        if (hit.collider.CompareTag("Obstacle"))
        {
            //角色触碰到墙震动一下
            Handheld.Vibrate();
            //播放死亡音效
            MusicManager.instance.PlayDead();
            //隐藏掉绳子
            HideRope();
            //摄像机震动
            CameraFollow.self.ShakeCamera();
            //禁用角色控制器
            m_Controller.enabled = false;
            //隐藏掉玩家
            objRole.SetActive(false);
            //设置当前游戏状态为死亡后等待是否为复活
            Master.gameState = GameState.DieWaitResurrection;
            //将玩家状态设为无状态
            if (!(curState == RoleState.None))
            {
                curState = RoleState.None;
            }
            //中断连击
            ScoreManager.instance.StopCombo();
            //找到Wall挂在的组件
            Wall _wall = hit.collider.GetComponentInParent<Wall>();
            //判断墙壁的朝向
            if (_wall.isUP)
            {

                // Requires a Wall in the obstacle's parents. Its partner with the same ID comes
                // from WallManager, so both walls of the gap are known whichever one was hit.
                m_DeathUpWall = _wall;
                m_DeathDownWall = WallManager.instance.FindWall(_wall.ID, false);
            }
            else
            {
                m_DeathUpWall = WallManager.instance.FindWall(_wall.ID, true);
                m_DeathDownWall = _wall;
            }
            //判断UI是否有值
            if (GameUI.instance != null)
            {
                UIManager.instance.HidePanel("GameUI");
            }

            if (MainUI.instance != null)
            {
                UIManager.instance.HidePanel("MainUI");
            }
            //判断是否显示复活界面
            if ((DataController.instance != null) && (!DataController.instance.is_Resurrection))
            {
                // The revive offer appears only when DataController exists and is_Resurrection is
                // still false; otherwise the result screen follows.
                ResurrectionUI.Show();
            }
            else
            {
                //显示结束界面
                ResultUI.Show();
            }

        }
    }

    /// <summary>
    /// 重置到初始状态
    /// </summary>
    public void ResetToStart()
    {
        // localPosition, so the start position is relative to the parent.
        tr.localPosition = m_RoleStartPos;
        m_Controller.enabled = true;
        objRole.SetActive(true);
        objRole.transform.rotation = Quaternion.identity;
        is_FirstRopeAnim = true;
        curFallStartSpeed = 0;
        curFallVelocity = 0;

        // Stopping by name first leaves only one pending switch to the start state when resets
        // repeat.
        StopCoroutine("ChangeStateToStart");
        StartCoroutine("ChangeStateToStart");
    }
    //等待两帧后回到开始状态
    IEnumerator ChangeStateToStart()
    {
        // Each yield return 0 waits one frame. Until both have passed, Update's branches still see
        // the previous gameState.
        yield return 0;
        yield return 0;
        Debug.LogError("ChangeStateToStart");
        Master.gameState = GameState.Start;
        curState = RoleState.None;
    }


    /// <summary>
    /// 判断是否UI与事件系统 
    /// </summary>
    /// <returns></returns>
    public static bool CheckUIEventSystem(Vector3 screenPos, int fingerId)
    {
        //检测当前触摸是否在UI上
        if ((EventSystem.current != null) && (EventSystem.current.IsPointerOverGameObject(fingerId)))
        {
            // Reached only when the pointer is over some UI. The method returns true only if a hit
            // has a Button in its parents, so presses on other UI still reach the game.
            PointerEventData events = new PointerEventData(EventSystem.current);
            events.position = screenPos;
            List<UnityEngine.EventSystems.RaycastResult> results = new List<UnityEngine.EventSystems.RaycastResult>();
            EventSystem.current.RaycastAll(events, results);
            for (int i = 0; i < results.Count; i++)
            {
                if (results[i].gameObject.GetComponentInParent<Button>())
                {
                    return true;
                }
            }
        }
        return false;
    }

    //原地复活
    public void Resurrection()
    {
        //将主角的位置放到死亡处两块平台的中心位置
        Vector3 pos = Vector3.zero;
        // x is fixed at 0, z comes from the up wall of the death pair, and y is halfway between
        // the two walls.
        pos.x = 0;
        //将Z轴的坐标放在摆绳的固定的平台上
        pos.z = m_DeathUpWall.transform.position.z;
        //将玩家的Y轴坐标放在两个平台坐标的中心
        pos.y = (m_DeathUpWall.transform.position.y + m_DeathDownWall.transform.position.y) / 2;
        //设置玩家最终位置
        tr.position = pos;
        //加载出玩家的绳子
        rope.SetPosition(0, pos);
        // Position is written while the controller is still disabled from the death handler and is
        // enabled only below. The rope shows attached to the up wall's pivot, but curState ends as
        // None, so no swing runs until a new press fires a rope.
        rope.SetPosition(1, m_DeathUpWall.transPivotPoint.position);
        rope.gameObject.SetActive(true);
        //加载出玩家模型
        objRole.SetActive(true);
        objRole.transform.rotation = Quaternion.identity;
        //开启物理控制器
        m_Controller.enabled = true;
        //初始化
        StopCoroutine("ChangeStateToStart");
        StartCoroutine("ChangeStateToStart");
        curFallStartSpeed = 0;
        curFallVelocity = 0;
        is_FirstRopeAnim = true;
    }
}
