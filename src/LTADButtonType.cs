/// <summary>
/// 自定义广告点击跳转类型
/// </summary>
public enum LTADButtonType
{
    /// <summary>
    /// 直接使用URL跳转
    /// </summary>
    按钮跳转,

    /// <summary>
    /// 打开自定义广告界面
    /// </summary>
    按钮打开界面跳转,

    /// <summary>
    /// 不需要填写
    /// </summary>
    Banner
}
