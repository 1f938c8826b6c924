namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process {

    /// <summary>
    /// 检查基础数据是否存在时需要用到的key
    /// </summary>
    public enum BaseInfoCheckerKey {
        /// <summary>
        /// The numeric value is what gets passed and compared, so keep 0 and 1 fixed.
        /// </summary>
        ByCode = 0,
        ByFullName = 1,
    }

    /// <summary>
    /// 单据导入时，选择导入的单价类型
    /// </summary>
    public enum PriceSelect {

        /// <summary>
        /// Chooses which imported column is treated as the source price. The other prices are then
        /// derived from it.
        /// </summary>
        [EnumDescription("单价")] Price = 0,

        [EnumDescription("含税单价")] TaxPrice = 1,

        [EnumDescription("折后单价")] DiscountPrice = 2,

        // numbers not shown by the project
        PurchasePrice = 3250,
    }
}
