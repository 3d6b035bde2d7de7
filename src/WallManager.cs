/*
 * Builds an endless tunnel of paired upper and lower wall columns along Z from fixed pools,
 * placing each column around a wandering road height, with score circles at intervals and wall and
 * fog colors changing by distance. Start fills the pools and builds enough columns to span the
 * screen width; Update then builds one column per wall width the player advances while the game is
 * running. Each column takes its road height from CalculateRoadPosY, which moves between flat and
 * sloped stretches and locks a type for a run of columns. ResetToStart parks every pooled object,
 * restores counters and rebuilds the opening columns.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 创建一个墙壁
/// </summary>
public class WallManager : MonoBehaviour
{
    public static WallManager instance;

    public enum WaveType
    {
        直道, 上坡, 下坡
    };

    public float m_WallWidth = 1;
    public float m_WallHeight = 10;
    public float m_ScreenWidth = 10f;
    public float m_ScreenHeight = 11f;
    /// <summary>
    /// cur_RoadPosY is the actual road centre, which jitters; m_RoadTendencyPosY is the baseline it
    /// wanders around and that wall heights are placed from. Slopes move both by the same step,
    /// flat stretches move only cur_RoadPosY.
    /// </summary>
    public float cur_RoadPosY = 0f;
    public float m_RoadTendencyPosY = 0f;
    [DortanorInspectorLabel("正常状态下道路宽度")]
    public float m_RoadWidth = 4f;
    public float m_RoadWaveRange = 0.2f;
    /// <summary>
    /// Recomputed in Initialize as half the screen height minus the minimum wall length minus half
    /// the road width; with the defaults 5.5 - 0.5 - 2 = 3. It bounds how far a flat stretch drifts
    /// from the baseline.
    /// </summary>
    private float m_FlatWaveMaxValue = 3f;

    [DortanorInspectorLabel("墙体最短长度")]
    public float m_WallMinLimit = 0.5f;
    /// <summary>
    /// The upper and lower maximum lengths are recomputed by CalculateRoadPosY before every column,
    /// so their inspector values are not used for placement.
    /// </summary>
    public float m_UpWallMaxLimit = 5f;
    public float m_UpWallMinLimit = 0.1f;
    public float m_DownWallMaxLimit = 5f;
    public float m_DownWallMinLimit = 0.1f;
    public Transform transUpWallFather;
    public Transform transDownWallFather;

    public GameObject objUpWallPrefab;
    public GameObject objDownWallPrefab;
    public Transform transPoolFather;
    /// <summary>
    /// Colors are read in groups of four from cur_ColorIndex: the first two alternate between
    /// columns, the third tints lower walls and the fourth is the fog color, which is why the fog
    /// index starts at 3. Whole groups of four keep every read index in range.
    /// </summary>
    public Color[] m_Colors;

    private List<Wall> m_UpWallList = new List<Wall>();
    private List<Wall> m_DownWallList = new List<Wall>();
    private List<ScoreCircle> m_ScoreCircleList = new List<ScoreCircle>();

    [DortanorInspectorLabel("得分圈预生成最大数量")]
    public int m_ScoreCircleListCount = 3;//得分圈预生成数量
    [DortanorInspectorLabel("上方或下方墙壁，预生成最大数量")]
    public int m_WallLsitCount = 50;//墙体预生成数量
    /// <summary>
    /// cur_WallCount counts columns since the last reset and sets each column's Z as count times
    /// wall width; cur_WallIndex is that count modulo the pool size.
    /// </summary>
    public int cur_WallCount = 0;//当前创建墙壁数量
    public int cur_WallIndex = 0;
    private float m_RoleLastPosZ = 0f;//上次创建墙壁时角色Z轴位置
    private bool is_CreateStartWall = false;//是否生成初始墙壁
    /* 控制墙壁颜色 */
    int cur_ColorIndex = 0;//当前颜色下标
    [DortanorInspectorLabel("颜色变化距离")]
    public float m_ColorChangeDistance = 50f;//颜色变化距离
    private float m_RoleLastPosZForColor = 0f;//上次创建墙壁颜色时角色Z轴位置
    /* 控制道路走势 */
    [DortanorInspectorLabel("产生上下坡的概率")]
    public int m_AscentRate = 20;//产生上下坡的概率
    [DortanorInspectorLabel("直道概率 = 100 -上下坡的概率")]
    public int m_FlatRate = 70;//直道概率 = 100 -上下坡的概率
    private WaveType cur_WaveType = WaveType.直道;
    [DortanorInspectorLabel("上下坡的长度")]
    public int m_AscentLength = 10;//上下坡持续长度
    [DortanorInspectorLabel("爬坡时道路波动范围0到该值，下坡为负值")]
    public float m_AscentWaveRange = 0.2f;//爬坡时道路波动范围0到该值，下坡为负值
    [DortanorInspectorLabel("类型切换时，直道过度距离")]
    public int m_TypeChangeGap = 10;//类型切换时，直道过度距离

    /// <summary>
    /// i_AscentLength counts columns into the current slope and i_TypeChangeGap counts flat columns
    /// since a slope was rolled; is_WaveLock holds the current type until those counts run out.
    /// </summary>
    private int i_AscentLength = 0;
    private int i_TypeChangeGap = 0;
    private bool is_WaveLock = false;
    /* 得分圈参数 */
    [DortanorInspectorLabel("得分圈父对象")]
    public Transform transScoreCircleFather;
    public GameObject objScoreCircle;
    [DortanorInspectorLabel("得分圈生成间隔距离")]
    public float m_ScoreDistance = 40f;//得分圈生成间隔距离
    [DortanorInspectorLabel("得分圈Y轴上下偏移值")]
    public float m_ScoreOffsetY = 0f;//得分圈Y轴上下偏移值
    private float m_ScoreLastPosZ = 0f;//上次创建得分圈时角色Z轴位置
    private int cur_ScoreIndex = 0;//当前创建得分圈下标
    /* 背景墙 */
    [DortanorInspectorLabel("背景墙XY轴位置")]
    public Vector2 m_BGWallPosXY = new Vector2(50f, 0);//背景墙XY轴位置
    public GameObject objBackGoundWall;
    /* 雾效颜色 */
    private int cur_FogColorIndex = 3;//当前雾颜色下标
    private float m_LastFogChangePosZ = 0f;//上次做效果颜色Z轴位置
    private Color m_FogWantColor;
    private Color m_FogNowColor;
    private bool is_FogChangeColor = false;
    [DortanorInspectorLabel("雾颜色变化时间")]
    public float m_FogTime = 1;//雾颜色变化时间
    private float i_FogTime = 0f;

    // Use this for initialization
    void Awake()
    {
        instance = this;
    }
    void Start()
    {
        Initialize();
        CreateStartWall();
    }
    // Update is called once per frame
    void Update()
    {
        UpdateCreateWall();

        UpdateBGWallPos();

        UpdateFogColor();
    }
    /// <summary>
    /// 初始化参数
    /// </summary>
    public void Initialize()
    {
        /*
         * 初始化墙壁上下部对象池
         */
        for (int i = 0; i < m_WallLsitCount; i++)
        {
            // IDs equal list indices in both pools, which lets FindWall return a wall by ID
            // directly.
            GameObject obj = GameObject.Instantiate(objUpWallPrefab);

            Wall mWall = obj.GetComponent<Wall>();
            mWall.ID = i;
            m_UpWallList.Add(mWall);
            mWall.transform.parent = transPoolFather;
            mWall.transform.localPosition = Vector3.zero;
            mWall.gameObject.SetActive(false);

            obj = GameObject.Instantiate(objDownWallPrefab);

            mWall = obj.GetComponent<Wall>();
            mWall.ID = i;
            m_DownWallList.Add(mWall);
            mWall.transform.parent = transPoolFather;
            mWall.transform.localPosition = Vector3.zero;
            mWall.gameObject.SetActive(false);

        }
        /*
         * 初始化得分圈对象池
         */
        for (int i = 0; i < m_ScoreCircleListCount; i++)
        {
            GameObject obj = GameObject.Instantiate(objScoreCircle);

            ScoreCircle mScoreCircle = obj.GetComponent<ScoreCircle>();
            mScoreCircle.ID = i;
            m_ScoreCircleList.Add(mScoreCircle);
            mScoreCircle.transform.parent = transPoolFather;
            mScoreCircle.transform.localPosition = Vector3.zero;
            mScoreCircle.gameObject.SetActive(false);
        }
        /* 根据不同概率得出：最终爬坡概率，直道概率 */
        m_FlatRate = 100 - m_AscentRate;//直道概率 = 100 -上下坡的概率
        m_FlatWaveMaxValue = m_ScreenHeight / 2f - m_WallMinLimit - m_RoadWidth / 2f;//计算平直路段波动最大值
        // PlayerControl.self must already exist here; the build mark starts at the player's start
        // Z.
        m_RoleLastPosZ = PlayerControl.self.m_RoleStartPos.z;//上次创建墙壁时角色Z轴位置


        /* 初始化雾效颜色 */
        RefreshFogColorImmedly(m_Colors[cur_FogColorIndex]);
    }
    /// <summary>
    /// 创建初始状态墙壁
    /// </summary>
    private void CreateStartWall()
    {
        is_CreateStartWall = true;
        // Builds enough columns to span the screen width, e.g. 10 / 1 gives 10; while the flag is
        // set CalculateRoadPosY rolls no new type, so the opening road keeps the current type,
        // flat after start or reset.
        int temp = Mathf.CeilToInt(m_ScreenWidth / m_WallWidth);

        for (int i = 0; i < temp; i++)
        {
            CreateNextWall();
        }
        is_CreateStartWall = false;
    }
    /// <summary>
    /// 创建下一组墙壁
    /// </summary>
    private void CreateNextWall()
    {
        float mLen = 0;//该墙壁长度
        Wall mWall;
        WallData mData;
        Vector3 wallPos = Vector3.zero;
        // Color is refreshed before the count advances, so the switch is judged at this column's
        // Z.
        RefreshColor();//变色

        cur_WallIndex = cur_WallCount % m_WallLsitCount;//循环使用

        wallPos.z = cur_WallCount * m_WallWidth;//当前创建墙壁下标 *墙壁宽度

        // Road height must come before the walls because it also recomputes the length limits used
        // just below.
        CalculateRoadPosY();//当前道路高度

        // Even and odd pool slots alternate between the group's first two colors, giving striped
        // columns.
        Color mColor = cur_WallIndex % 2 == 0 ? m_Colors[cur_ColorIndex] : m_Colors[cur_ColorIndex + 1];
        //------------------------------创建上部墙----------------------------
        //1 随机当前长度
        mLen = UnityEngine.Random.Range(m_UpWallMinLimit, m_UpWallMaxLimit);
        //2 计算当前位置
        //Y轴上部分墙壁中心坐标：道路中心 +屏幕高度的一半 -当前墙壁长度的一半
        wallPos.y = m_RoadTendencyPosY + m_ScreenHeight / 2f + m_WallHeight / 2f - mLen;

        // The y above puts the upper wall's bottom edge at baseline plus half screen minus its
        // length: baseline 0, screen 11, height 10, length 2 gives centre 8.5 and bottom 3.5.
        mWall = m_UpWallList[cur_WallIndex];
        mWall.transform.parent = transUpWallFather;
        mData = new WallData(true, wallPos);

        mWall.InitWall(mData, mColor, Color.white);
        mWall.gameObject.SetActive(true);//激活
        //------------------------------创建下部墙----------------------------
        //随机当前长度
        mLen = UnityEngine.Random.Range(m_DownWallMinLimit, m_DownWallMaxLimit);
        //计算当前位置
        //Y轴下部分墙壁中心坐标：道路中心 -屏幕高度的一半+（当前墙壁长度的一半-墙壁全长）
        wallPos.y = m_RoadTendencyPosY - m_ScreenHeight / 2f - (m_WallHeight / 2f - mLen);

        // Mirrored for the lower wall, whose top edge lands at baseline minus half screen plus its
        // length: length 3 gives centre -7.5 and top -2.5.
        mWall = m_DownWallList[cur_WallIndex];
        mWall.transform.parent = transDownWallFather;
        mData = new WallData(false, wallPos);
        // Lower walls get the group's third color as their second color, where upper walls get
        // white.
        mWall.InitWall(mData, mColor, m_Colors[cur_ColorIndex + 2]);
        mWall.gameObject.SetActive(true);//激活

        //------------------------------创建得分圈------------------------
        CreateScoreCircle();

        // The count rises only after the score circle check, so a circle takes this column's Z.
        cur_WallCount++;
    }

    /// <summary>
    /// 变色
    /// </summary>
    private void RefreshColor()
    {
        // Measured at the Z of the column being built, not the player: with distance 50 and width
        // 1, column 50 moves to the next group of four and the mark advances by exactly 50; past
        // the array end it wraps to group 0.
        float offset = cur_WallCount * m_WallWidth - m_RoleLastPosZForColor;
        if (offset >= m_ColorChangeDistance)
        {
            cur_ColorIndex += 4;
            if (cur_ColorIndex >= m_Colors.Length)
            {
                cur_ColorIndex = 0;
            }
            m_RoleLastPosZForColor += m_ColorChangeDistance;
        }
    }
    /// <summary>
    /// 产生下一道路波动类型
    /// 直道, 上坡, 下坡
    /// </summary>
    private void NextRoadWaveType()
    {
        // Integer Random.Range excludes its upper bound, so mValue is 0 to 98 and rate 20 picks a
        // slope for 20 of those 99 values; temp is 0 to 99, and 0 to 50 choose 上坡.
        int mValue = UnityEngine.Random.Range(0, 99);//随机值在0-100之间，坡道概率为m_AscentRate

        int ascent = m_AscentRate;

        int temp = UnityEngine.Random.Range(0, 100);
        if (mValue < ascent)//直道概率 = 100 -上下坡的概率
        {
            if (temp <= 50)
            {
                cur_WaveType = WaveType.上坡;//上坡
            }
            else
            {
                Debug.LogError("下坡");
                cur_WaveType = WaveType.下坡;//下坡
            }
            // A slope locks the type and zeroes the flat counter, so after it ends the road stays
            // flat for more than m_TypeChangeGap columns before a new roll.
            is_WaveLock = true;
            i_TypeChangeGap = 0;
        }
        else
        {
            cur_WaveType = WaveType.直道;//直道              
            // A flat roll does not lock, so the type is rolled again for the next column.
            is_WaveLock = false;
        }
    }
    /// <summary>
    /// 下一道路类型波动
    /// </summary>
    private void CalculateRoadPosY()
    {
        float nextWaveValue = 0f;
        if (!is_CreateStartWall)
        {
            if (!is_WaveLock)
            {
                NextRoadWaveType();
            }
            else
            {
                // A slope ends once it has run more than m_AscentLength columns, 11 with the
                // default 10; the baseline snaps to the current road height so the following flat
                // stretch wanders around where the slope ended.
                if ((cur_WaveType == WaveType.上坡 || cur_WaveType == WaveType.下坡) && i_AscentLength > m_AscentLength)
                {
                    cur_WaveType = WaveType.直道;//爬坡结束，准备切换新类型
                    m_RoadTendencyPosY = cur_RoadPosY;
                    i_AscentLength = 0;
                }
                else if ((cur_WaveType == WaveType.上坡 || cur_WaveType == WaveType.下坡) && i_AscentLength > m_AscentLength * 2)
                {
                    cur_WaveType = WaveType.直道;//爬坡结束，准备切换新类型
                    m_RoadTendencyPosY = cur_RoadPosY;
                    i_AscentLength = 0;
                }
                else if (cur_WaveType == WaveType.直道 && i_TypeChangeGap > m_TypeChangeGap)//切换类型过度完毕
                {
                    is_WaveLock = false;
                }
            }
        }

        switch (cur_WaveType)
        {
            case WaveType.直道://直道
                i_TypeChangeGap++;//计算类型切换时直道过度距离
                // Flat steps are up to plus or minus m_RoadWaveRange; a step that would leave the
                // band of m_FlatWaveMaxValue around the baseline is mirrored, e.g. an offset of
                // 2.9 plus 0.15 would pass 3, so the step becomes -0.15.
                nextWaveValue = UnityEngine.Random.Range(-m_RoadWaveRange, m_RoadWaveRange);
                //如果平直路段处于最大值，只能向反方向波动
                if (cur_RoadPosY + nextWaveValue - m_RoadTendencyPosY > m_FlatWaveMaxValue ||
                    cur_RoadPosY + nextWaveValue - m_RoadTendencyPosY < -m_FlatWaveMaxValue)
                {
                    nextWaveValue = -nextWaveValue;
                }

                break;
            case WaveType.上坡://上坡
                i_AscentLength++;

                // Slopes move baseline and road by the same step, keeping the road's offset from
                // the baseline while the whole tunnel climbs or drops by up to m_AscentWaveRange
                // per column.
                nextWaveValue = UnityEngine.Random.Range(0, m_AscentWaveRange);

                m_RoadTendencyPosY += nextWaveValue;

                break;
            case WaveType.下坡://下坡
                i_AscentLength++;
                nextWaveValue = UnityEngine.Random.Range(-m_AscentWaveRange, 0);

                m_RoadTendencyPosY += nextWaveValue;


                break;
        }

        cur_RoadPosY += nextWaveValue;

        // The upper maximum shrinks as the road rises above the baseline, which keeps the upper
        // wall's bottom at least half a road width above cur_RoadPosY unless the clamp raises it;
        // defaults with offset 1 give 5.5 - 1 - 2 = 2.5. The lower maximum takes the rest so both
        // maxima and the road width add up to the screen height, here 11 - 4 - 2.5 = 4.5.
        m_UpWallMaxLimit = m_ScreenHeight / 2f - (cur_RoadPosY - m_RoadTendencyPosY) - m_RoadWidth / 2f;

        m_UpWallMaxLimit = Mathf.Clamp(m_UpWallMaxLimit, m_UpWallMinLimit, m_ScreenHeight / 2f - m_RoadWidth / 2f);

        m_DownWallMaxLimit = m_ScreenHeight - m_RoadWidth - m_UpWallMaxLimit;
    }
    /// <summary>
    /// 创建 以及颜色变化 实时贴图
    /// </summary>
    private void UpdateCreateWall()
    {
        // Nothing is built and the fog does not change unless Master.gameState is Running.
        if (Master.gameState != GameState.Running)
            return;

        // One column is built per wall width of player travel and the mark moves by as much, so the
        // remainder carries: with width 1, an offset of 2.4 builds two columns and leaves 0.4.
        float offset = PlayerControl.self.tr.localPosition.z - m_RoleLastPosZ;
        if (offset >= m_WallWidth)
        {
            for (int i = 1; i <= offset / m_WallWidth; i++)
            {
                CreateNextWall();

                m_RoleLastPosZ += m_WallWidth;
            }
        }


        // Fog follows the player's own Z, apart from the wall colors, stepping by four and
        // wrapping back to index 3; UpdateFogColor spreads each change over m_FogTime.
        offset = PlayerControl.self.tr.localPosition.z - m_LastFogChangePosZ;
        if (offset >= m_ColorChangeDistance)
        {
            cur_FogColorIndex += 4;
            if (cur_FogColorIndex >= m_Colors.Length)
            {
                cur_FogColorIndex = 3;
            }
            m_LastFogChangePosZ += m_ColorChangeDistance;

            RefreshFogColor(m_Colors[cur_FogColorIndex]);
        }
    }
    /// <summary>
    /// 重置到初始状态
    /// </summary>
    public void ResetToStart()
    {
        /*
         * 初始化墙壁上下部对象池
         */
        for (int i = 0; i < m_WallLsitCount; i++)
        {
            // Every pooled object is parked under the pool parent and deactivated, so columns and
            // circles from the previous run disappear before counters reset.
            m_UpWallList[i].transform.parent = transPoolFather;
            m_UpWallList[i].transform.localPosition = Vector3.zero;
            m_UpWallList[i].gameObject.SetActive(false);

            m_DownWallList[i].transform.parent = transPoolFather;
            m_DownWallList[i].transform.localPosition = Vector3.zero;
            m_DownWallList[i].gameObject.SetActive(false);

        }
        /*
        * 初始化得分圈对象池
        */
        for (int i = 0; i < m_ScoreCircleListCount; i++)
        {
            m_ScoreCircleList[i].transform.parent = transPoolFather;
            m_ScoreCircleList[i].transform.localPosition = Vector3.zero;
            m_ScoreCircleList[i].gameObject.SetActive(false);
        }

        /* 下一道路类型波动参数 */
        cur_WaveType = WaveType.直道;
        is_WaveLock = false;
        i_AscentLength = 0;
        i_TypeChangeGap = 0;
        /* 下一墙壁创建波动参数 */
        cur_WallCount = 0;
        // The build mark returns to the player's start Z, while road height, baseline and the
        // color, circle and fog marks return to zero; the fog color is then set at once instead of
        // faded, and the opening columns are rebuilt.
        m_RoleLastPosZ = PlayerControl.self.m_RoleStartPos.z;

        cur_RoadPosY = 0f;
        m_RoadTendencyPosY = 0f;

        cur_ColorIndex = 0;//当前颜色下标
        m_RoleLastPosZForColor = 0;//上次创建墙壁颜色时角色Z轴位置
        /* 得分圈初始参数 */
        m_ScoreLastPosZ = 0;//上次创建得分圈时角色Z轴位置
        cur_ScoreIndex = 0;//当前创建得分圈下标
        //雾效颜色
        cur_FogColorIndex = 3;//当前雾颜色下标
        m_LastFogChangePosZ = 0;//上次做效果颜色Z轴位置
        is_FogChangeColor = false;
        i_FogTime = 0f;
        RefreshFogColorImmedly(m_Colors[cur_FogColorIndex]);
        CreateStartWall();
    }


    /// <summary>
    /// 创建得分圈
    /// </summary>
    private void CreateScoreCircle()
    {
        // Measured at column Z: with spacing 40 and width 1, circles appear at columns 40, 80 and
        // so on, at the road height plus up to m_ScoreOffsetY either way.
        float offset = cur_WallCount * m_WallWidth - m_ScoreLastPosZ;

        if (offset >= m_ScoreDistance)
        {
            Vector3 temp = Vector3.zero;
            temp.z = cur_WallCount * m_WallWidth;
            temp.y = cur_RoadPosY + UnityEngine.Random.Range(-m_ScoreOffsetY, m_ScoreOffsetY);
            m_ScoreCircleList[cur_ScoreIndex].transform.parent = transScoreCircleFather;
            m_ScoreCircleList[cur_ScoreIndex].transform.localPosition = temp;
            m_ScoreCircleList[cur_ScoreIndex].gameObject.SetActive(true);
            m_ScoreCircleList[cur_ScoreIndex].Init();

            m_ScoreLastPosZ = cur_WallCount * m_WallWidth;
            // Circles are reused round-robin, so with three in the pool the fourth placement moves
            // the first circle from wherever it was.
            cur_ScoreIndex++;
            if (cur_ScoreIndex >= m_ScoreCircleListCount)
            {
                cur_ScoreIndex = 0;
            }
        }
    }

    /// <summary>
    /// 更新：背景位置
    /// </summary>
    private void UpdateBGWallPos()
    {
        // The background keeps a fixed X and Y and takes the player's world Z as its local Z.
        objBackGoundWall.transform.localPosition = new Vector3(m_BGWallPosXY.x, m_BGWallPosXY.y, PlayerControl.self.tr.position.z);
    }

    /// <summary>
    /// 刷新雾颜色
    /// </summary>
    private void RefreshFogColor(Color _color)
    {
        m_FogWantColor = _color;
        is_FogChangeColor = true;
        // The current fog color is captured as the start of the fade that UpdateFogColor runs
        // toward the target.
        m_FogNowColor = RenderSettings.fogColor;
    }
    /// <summary>
    /// 刷新雾颜色
    /// </summary>
    private void RefreshFogColorImmedly(Color _color)
    {
        RenderSettings.fogColor = _color;
    }
    /// <summary>
    /// 更新：雾颜色
    /// </summary>
    private void UpdateFogColor()
    {
        if (is_FogChangeColor)
        {
            // Linear fade: with m_FogTime 1, half a second in gives the midpoint color; once the
            // time is reached the target is set exactly and the fade stops.
            i_FogTime += Time.deltaTime;
            if (i_FogTime >= m_FogTime)
            {
                RenderSettings.fogColor = m_FogWantColor;
                is_FogChangeColor = false;
                i_FogTime = 0f;

            }
            else
            {
                RenderSettings.fogColor = Color.Lerp(m_FogNowColor, m_FogWantColor, i_FogTime / m_FogTime);
            }
        }
    }

    public Wall FindWall(int _id, bool _isUp)
    {
        if (_isUp)
        {
            // _id is the pool index given as ID in Initialize; an index outside 0 to
            // m_WallLsitCount - 1 makes the list throw.
            return m_UpWallList[_id];
        }
        else
        {
            return m_DownWallList[_id];
        }
    }
}
