/// <summary>
/// 视频广告类型
/// </summary>
public enum VideoADType
{
    /// <summary>
    /// 死亡复活
    /// </summary>
    死亡复活 = -1
}
