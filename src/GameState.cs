using UnityEngine;

public enum GameState
{
	Start,				//进入游戏
	Running,			//游戏运行中
	/// <summary>
	/// ResurrectionUI only revives after a rewarded video while in this state.
	/// </summary>
	DieWaitResurrection,	//死亡等待复活
	Over,				//游戏结束 结算界面
}
