/*
 * Keeps a camera trailing a target from behind and above. Each LateUpdate it smooths a lateral
 * shift, a distance and a height toward their targets, then adds the offset that
 * CameraShakeEffects writes into shakeOffset. Awake publishes the instance in the static self so
 * other scripts can call ShakeCamera. Init, run from Start, and ResetToStart snap the camera to a
 * start spot, and LateUpdate eases it from there. Using LateUpdate lets the target finish its own
 * move for the frame first.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour
{
    public float distance = 10f;            // 摄像机距离跟随物体
    public float height = 5f;               // 跟随物体的高度
    public float shift = 0f;                // 横向偏移
    public float heightDamping = 2f;        // 高度平滑参数
    public float rotationDamping = 3f;      // 旋转平滑参数
    /// <summary>
    /// Also sets the rate of the final position Lerp in LateUpdate, not only the distance
    /// smoothing.
    /// </summary>
    public float distanceDamping = 10f;     // 距离平滑参数
    public Camera cam;                      // 摄像机自身
    public Transform target;                // 目标对象         
    Vector3 lookPosition = Vector3.zero;    // 跟随物的位置
    public static CameraFollow self;
    private CameraParam initParam;
    private float currentHeight;
    private float currentDistance;
    private float disMulti;
    private float heightMulti;
    private float currentRotationAngle;
    private float curRopeTime;

    void Awake()
    {
        self = this;
    }

    void Start()
    {
        Init();
    }

    // 摄像机初始化
    public void Init()
    {
        currentDistance = distance;
        currentHeight = height;
        currentRotationAngle = shift;
        disMulti = 1f;
        heightMulti = 1f;
        //计算World坐标
        Vector3 temp = target.position;
        //设置摄像机的Z轴的坐标在主角背后十个单位处
        temp -= Vector3.forward * currentDistance;
        //将Y轴的坐标值设置为五个单位
        temp = new Vector3(currentRotationAngle,currentHeight,temp.z);
        transform.position = temp;
        preRotate = transform.rotation;
        // systemMemorySize is in megabytes, so devices with 512 MB or less get a shorter far clip
        // plane and fog pulled in to match.
        if (SystemInfo.systemMemorySize <= 512)
        {
            cam.farClipPlane = 1000;
            RenderSettings.fogStartDistance = 500;
            RenderSettings.fogEndDistance = 800;
        }
    }
    private Quaternion preRotate;
    public CameraShakeEffects m_CameraShake;
    public void ResetTime() { curRopeTime = 0; }
    void LateUpdate()
    {
        //计算摄像机的y轴值
        float wantedHeight = target.position.y + height * heightMulti;
        //每帧距离按百分比移动（[Lerp讲解]）
        currentRotationAngle = Mathf.Lerp(currentRotationAngle, shift, rotationDamping * Time.deltaTime);
        // Mathf.Lerp clamps its factor to 0..1, so each smoothed value closes damping*deltaTime of
        // its gap per frame. heightDamping 2 at 0.02 s closes 4%, and a very long frame snaps the
        // value straight to its target.
        currentHeight = Mathf.Lerp(currentHeight, wantedHeight, heightDamping * Time.deltaTime);
        currentDistance = Mathf.Lerp(currentDistance, distance * disMulti, distanceDamping * Time.deltaTime);
        //计算世界坐标下摄像机将要设置的位置
        Vector3 wantedPosition = target.position + target.right * currentRotationAngle - target.forward * currentDistance;
        //摄像机的高度直接取目标高度
        wantedPosition.y = wantedHeight;
        //按当前每帧时间将摄像机每帧移动的距离。
        transform.position = Vector3.Lerp(transform.position, wantedPosition, Time.deltaTime * distanceDamping);
        // The Lerp above covers 20% of the gap per frame with distanceDamping 10 at 0.02 s. It is
        // the only vertical smoothing, since y was set straight to wantedHeight. The shake offset
        // is added after it, so the next frame's Lerp starts from the shaken position.
        transform.position += shakeOffset;
    }
    /// <summary>
    /// 重置到初始状态
    /// </summary>
    public void ResetToStart()
    {
        currentDistance = distance;
        currentHeight = height;
        currentRotationAngle = shift;
        //计算World坐标
        Vector3 temp = target.position;
        //设置摄像机的Z轴的坐标在主角背后十个单位处
        temp -= Vector3.forward * currentDistance;
        //将Y轴的坐标值设置为五个单位
        temp = new Vector3(currentRotationAngle, currentHeight, temp.z);
        transform.position = temp;
    }
    public Vector3 shakeOffset;
    [HowinInspectorLabel("振幅")]public float shakeIntensity;
    [HowinInspectorLabel("时间")]public float shakeLength;
    /// <summary>
    /// Passes the inspector amplitude and duration to the component assigned in m_CameraShake.
    /// </summary>
    public void ShakeCamera()
    {
        m_CameraShake.ShakeCamera(shakeIntensity, shakeLength, true);
    }
}
