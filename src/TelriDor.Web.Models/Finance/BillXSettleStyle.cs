namespace TelriDor.Web.Models.Finance
{
    /// <summary>
    /// How a bill is settled (its SettleStyle column): not settled, by its money, or by its money
    /// and each row's quantity (the numbers the bill public service's settle calculation writes).
    /// </summary>
    public enum BillXSettleStyle
    {
        NoSettle = 0,
        MoneySettle = 1,
        MoneyAndQuantitySettle = 2,
    }

    /// <summary>
    /// How far a bill is settled (its SettleState column): 0 nothing, 1 in part, 2 in full, as the
    /// bill public service's settle calculation writes it.
    /// </summary>
    public enum BillXSettleState
    {
        NoSettled = 0,
        PartSettle = 1,
        Settled = 2,
    }
}
