using System.ComponentModel;

namespace Ac.Model.Enum
{
    /// <summary>
    /// The members have no explicit numbers, so their values depend on their order, and adding a
    /// member anywhere but the end shifts the others.
    /// </summary>
    public enum ColumnSource
    {
        /// <summary>
        /// These values say which side, the entity or the spreadsheet, a column's value comes from,
        /// or whether both must match.
        /// </summary>
        Entity,

        Excel,

        Equal,
    }


    /// <summary>
    /// Excel 导入类型
    /// </summary>
    [global::System.Serializable]
    public enum ExcelImportType
    {
        /// <summary>
        /// 核算科目（会计科目）
        /// </summary>
        [Description("会计科目")]
        BasAccount = 1,

        /// <summary>
        /// 固定资产初始数据
        /// </summary>
        [Description("固定资产初始数据")]
        AssetInit = 2,

        /// <summary>
        /// 固定资产清单
        /// </summary>
        [Description("固定资产清单")]
        AssetInventory = 3,

        /// <summary>
        /// 银行对账单导入
        /// </summary>
        [Description("银行对账单")]
        CashierAccountBill = 4,

        /// <summary>
        /// 出纳日记账导入
        /// </summary>
        [Description("出纳日记账")]
        CashierJournalBill = 5,

        /// <summary>
        /// 凭证（会计分录）导入
        /// </summary>
        [Description("会计分录")]
        Export_Voucher = 6,


        /// <summary>
        /// 财务初始
        /// </summary>
        [Description("财务期初")]
        FinanceInit = 401
    }
}
