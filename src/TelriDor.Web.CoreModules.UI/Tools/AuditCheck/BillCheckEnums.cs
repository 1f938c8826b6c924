namespace TelriDor.Web.CoreModules.UI.Tools.AuditCheck
{
    /// <summary>
    /// The unit a bill check looks at, as CommonCheckAudit.CheckBType's type: 0 the bill's unit, else its dealing unit
    /// </summary>
    public enum BillBTypeEnum
    {
        Customer = 0,
        Contact = 1
    }

    /// <summary>
    /// The stock a bill check looks at, as CommonCheckAudit.CheckStock's type: 0 the inbound stock, else the outbound
    /// </summary>
    public enum BillKtypeEnum
    {
        In = 0,
        Out = 1
    }
}
