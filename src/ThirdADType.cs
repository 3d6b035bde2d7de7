/// <summary>
/// 广告服务器触发点
/// </summary>
public enum ThirdADType
{
	/// <summary>
	/// HOME键
	/// </summary>
	home键 = 0,

	/// <summary>
	/// 排行界面
	/// </summary>
	排行榜界面 = 1,

	/// <summary>
	/// 游戏结束界面
	/// </summary>
	结算界面 = 2
}
