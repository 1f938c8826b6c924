namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process
{
    /// <summary>
    /// 换算单位
    /// </summary>
    public enum MUnitType
    {
        /// <summary>
        /// Explicit values 0 to 2 keep stored unit choices stable even if the members are
        /// reordered.
        /// </summary>
        SaleUnit=0,
        BuyUnit=1,
        StockUnit=2
    }

    /// <summary>
    /// 换算类型
    /// </summary>
    public enum CalcType
    {
        /// <summary>
        /// Whether a unit conversion divides or multiplies by the rate; this mirrors BasisType, and
        /// the two share the same numeric values.
        /// </summary>
        OC_Division =0,
        OC_Multiplication =1

    }

    /// <summary>
    /// 仓库单据类型
    /// </summary>
    public enum CargoType
    {
        /// <summary>
        /// Direction of a warehouse document: 0 means none, 1 in, 2 out.
        /// </summary>
        None = 0,
        In = 1,
        Out = 2,      
        // numbers not shown by the project: a detail row's own warehouse, a row of a
        // multi-warehouse bill, a sale's row
        Detail = 3,
        MulKType = 4,
        Sale = 5,
    }

    /// <summary>
    /// 单位换算类型 (a goods unit's ratetype): 1 the floating unit, as the goods units' checks read it
    /// </summary>
    public enum RateType
    {
        FloatUnit = 1
    }
}
