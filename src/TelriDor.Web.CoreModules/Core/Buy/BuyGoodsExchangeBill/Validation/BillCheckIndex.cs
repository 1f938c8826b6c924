namespace TelriDor.Web.CoreModules.Core.Buy.BuyGoodsExchangeBill.Validation
{
    /// <summary>
    /// The side of a goods-exchange bill a detail row is on: 0 the rows coming in, 1 the rows
    /// going out (as the bill's own checks read them).
    /// </summary>
    public enum BillInOrOutType
    {
        In = 0,
        Out = 1,
    }

    /// <summary>
    /// How far the user has confirmed a goods-exchange bill's stock alarms: -1 not yet, then the
    /// skip order each confirmation hands back (the out side's first, the in side's next, as the
    /// sale goods-exchange bill numbers them).
    /// </summary>
    public enum BillCheckIndex
    {
        Default = -1,
        Out_StockAlarm = -999,
        In_StockAlarm = -998,
    }
}
