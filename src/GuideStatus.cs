public enum GuideStatus
{
    /// <summary>
    /// 0 is also the default of an unset int, so an unset status reads as unfinished.
    /// </summary>
    UnFinish = 0,   //未完成
    Finish = 1,     //已完成
}
