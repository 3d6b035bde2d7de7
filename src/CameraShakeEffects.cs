/*
 * Produces a decaying random jitter and writes it into CameraFollow.shakeOffset every Update. A
 * ShakeCamera call arms the shake and restarts its timer. Update then scales a curve-shaped
 * amplitude by the intensity and eases toward a random point at that radius. It clears the offset
 * once the shake time has passed. CameraFollow is found with GetComponent, so both components must
 * sit on the same GameObject.
 */
using UnityEngine;

public class CameraShakeEffects : MonoBehaviour
{

    private const int HQ_MAX_SMOOTHNESS_FRAMES = 2;
    private const int LQ_MAX_SMOOTHNESS_FRAMES = 1;  

    public AnimationCurve shakeAmplitudeCurve;
    public AnimationCurve distanceAmplitudeCurve;    

    private CameraFollow cam;

    private Vector3 target;
    private Vector3 tVel;

    private float timeCounter = 0f;
    private float shakeLength = 0f;
    private float shakeIntensity = 0.0f;

    public int interpolationFrames = 1;

    private bool shaking = false;    

    void Start()
    {
        cam = GetComponent<CameraFollow>();
    }

    public void HeavyCameraShake(float length)
    {
        ShakeCameraByDistance(Vector3.zero, 200, 1f, length);
    }

    public void MediumCameraShake(float length)
    {        
        ShakeCamera(0.75f, length);
    }

    public void LightCameraShake(float length)
    {
        ShakeCamera(0.2f, length);
    }


    /// <summary>
    /// Calling again during a shake restarts the timer but keeps the current offset and SmoothDamp
    /// velocity, so the new shake continues from where the camera already is.
    /// </summary>
    public void ShakeCamera(float intensity, float length, bool vibrate = true)
    {
        shaking = true;
        shakeIntensity = intensity;
        shakeLength = length;        
        timeCounter = 0f;
    }

    public void ShakeCameraByDistance(Vector3 source, float maxDistance, float intensity, float length)
    {
        // Distance is divided by maxDistance and clamped. A camera 50 units from the source with
        // maxDistance 200 samples distanceAmplitudeCurve at 0.25, and anything beyond 200 samples
        // it at 1.
        float f = Mathf.Clamp01((transform.position - source).magnitude / maxDistance);
        ShakeCamera(intensity * distanceAmplitudeCurve.Evaluate(f), length);
    }

    void Update()
    {
        if (shaking)
        {
            timeCounter += Time.deltaTime;
            // The curve input is elapsed time over shakeLength, so it runs from 0 toward 1 across
            // the shake.
            float shakeAmplitude = shakeIntensity * shakeAmplitudeCurve.Evaluate(timeCounter / shakeLength);
            float time = Time.deltaTime * 2;
            // A new random direction each frame, with a smooth time of two frames, gives a jittery
            // offset instead of jumping the full amplitude in one frame.
            target = Vector3.SmoothDamp(target, Random.onUnitSphere * shakeAmplitude, ref tVel, time);
            if (timeCounter > shakeLength)
            {
                shaking = false;
            }
            cam.shakeOffset = target;
        }
        else
        {
            cam.shakeOffset = Vector3.zero;
        }
    }
}
