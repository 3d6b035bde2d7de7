/// <summary>
/// 自定义广告-广告界面
/// </summary>
public enum LTAdPos
{
	/// <summary>
	/// 游戏开始界面
	/// </summary>
	主界面 = 1,
}
