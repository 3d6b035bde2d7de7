//The parameter of the camera follow
 public class CameraParam
{
    //The initial distance between the camera to the target
    public float distance;
    //The initial height of the camera
    public float height;
    //The angle the direction of the camera moving
    public float shiftAngle = 0.0f;
    //The slow follow parameter
    public float rotationDamping = 0.0f;
    /// <summary>
    /// Damping for closing distance and for changing height, both zero unless set.
    /// </summary>
    public float distanceDamping = 0.0f;
    public float heightDamping = 0.0f;
}
