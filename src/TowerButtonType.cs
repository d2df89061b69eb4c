public enum TowerButtonType
{
	/// <summary>
	/// Values from 0 to 8 are fixed and contiguous, so they can serve as array or button indices.
	/// </summary>
	Defeat = 0,   //单次打塔
	Pk = 1,      //打塔亲自上阵
	Upfloor = 2,      //上一层
	Downfloor = 3,      //下一层
	UpPage = 4,      //上一页
	DownPage = 5,   //下一页
	AutoDef = 6,   //自动攻塔
	JunHun = 7,    //打点军魂
	AddHealth = 8,  //英雄生命值不足恢复
}
