namespace TelriDor.Web.BasicConfigModules.BusinessIni.IniStock.Edit
{
    /// <summary>
    /// 期初库存页面的 costing 参数: 期初单据的类别(EditIni_Manually 的序列号面板按同样的值 0-3 区分)
    /// </summary>
    public enum EBillIniCategory
    {
        /// <summary>
        /// 入库单
        /// </summary>
        Deal_IniPurchaseInStock = 0,

        /// <summary>
        /// 出库单
        /// </summary>
        Deal_IniSaleBill = 1,

        /// <summary>
        /// 入库单
        /// </summary>
        Material_OtherInStock = 2,

        /// <summary>
        /// 报溢
        /// </summary>
        Material_OtherSpillStock = 3
    }
}
