namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.WholeBill
{
    /// <summary>
    /// Parameter bag for whole-bill spreadsheet import; every property is settable and none is
    /// validated here.
    /// </summary>
    public class WholeBillImportParam
    {
        /// <summary>
        /// Database connection used by the import.
        /// </summary>
        public string Connection { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }

        /// <summary>
        /// Excel模版
        /// </summary>
        public int ExcelModel { get; set; }

        /// <summary>
        /// 单据model
        /// </summary>
        public int InfoModel { get; set; }
    }
}
