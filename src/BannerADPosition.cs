using UnityEngine;

/// <summary>
/// 广告界面枚举
/// </summary>
public enum BannerADPosition{
    /// <summary>
    /// The value is fixed at 100, so renumbering it changes any integer cast of it.
    /// </summary>
    游戏界面 = 100,		//banner广告位置信息
 }
