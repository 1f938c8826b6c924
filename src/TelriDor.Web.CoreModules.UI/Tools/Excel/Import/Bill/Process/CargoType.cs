namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process
{
    /// <summary>
    /// 货位仓库验证类型 0正常，1是入库验证，2是出库验证
    /// </summary>
    public enum CargoType
    {
        /// <summary>
        /// None means no cargo check. In and Out check for stock-in and stock-out.
        /// </summary>
        None,
        In,
        Out
    }
}
