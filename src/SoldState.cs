public enum SoldState
{
	/// <summary>
	/// Numbering starts at 1; 0 matches no sell mode.
	/// </summary>
	SingleSold = 1,    //卖单件               
	BatchSold = 2     //批量卖出  
}
