/*
 * One wall or floor piece. Its ID is shared by an up and down pair, and its pivot is where the
 * player's rope attaches. Awake caches material instances so InitWall can recolour this piece and,
 * on down pieces, its back renderer. WallData carries the side and position InitWall applies.
 */
using UnityEngine;

public class Wall : MonoBehaviour
{
    /// <summary>
    /// 墙和地板的ID
    /// </summary>
    public int ID;
    /// <summary>
    /// 枢纽点
    /// </summary>
    public Transform transPivotPoint;
    /// <summary>
    /// 是否为上方的墙
    /// </summary>
    public bool isUP;

    private Material m_WallMaterial;
    public Renderer m_WallRender;
    public Renderer m_DownWallBackRender;
    private Material m_DownWallBackMaterial;

    void Awake()
    {
        // Renderer.material gives a per-renderer copy, so colour changes stay on this wall.
        m_WallMaterial = m_WallRender.material;
        if (!isUP && m_DownWallBackRender != null)
        {
            m_DownWallBackMaterial = m_DownWallBackRender.material;
        }
    }

    /// <summary>
    /// 根据UP和Down地图生成初始的墙层次
    /// </summary>
    public void InitWall(WallData _data, Color _color, Color _backColor)
    {
        // isUP is overwritten here, but Awake already chose whether to cache the back material
        // from the inspector value.
        isUP = _data.isUp;
        transform.localPosition = new Vector3(_data.m_WallPos.x, _data.m_WallPos.y, _data.m_WallPos.z);
        m_WallMaterial.color = _color;
        if (!isUP && m_DownWallBackRender != null)
        {
            m_DownWallBackMaterial.color = _backColor;
        }
    }
}

public class WallData
{
    public bool isUp;
    public Vector3 m_WallPos;
    public WallData(bool _isUp, Vector3 _pos)
    {
        isUp = _isUp;
        m_WallPos = _pos;
    }
}
