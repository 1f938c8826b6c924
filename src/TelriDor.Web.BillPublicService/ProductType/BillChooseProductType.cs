namespace TelriDor.Web.BillPublicService.ProductType
{
    /// <summary>
    /// 单据选择的产成品行类型（ProductType）
    /// </summary>
    public enum BillChooseProductType
    {
        /// <summary>
        /// 副产品（包材）：与产品同组的行
        /// </summary>
        SubProduct = 0,

        /// <summary>
        /// 产品
        /// </summary>
        Product = 1
    }
}
