namespace TelriDor.Web.Manufacture.SelfMade.SelfMadeDispatch
{
    /// <summary>
    /// A self-made receive row's FinishType, as the receive bill's validator reads it: 0 正品, 1 次品, 2 废品
    /// </summary>
    public enum SelfMadeUnFinishType
    {
        Qualified = 0,
        BadProduct = 1,
        Concession = 2
    }
}
