namespace TelriDor.VelraLia.Dto.Input.MainData
{
    /// <summary>
    /// 根据序列号查询商品
    /// </summary>
    public class GetPTypeBySerialInputDto: PubReqDataModel
    {
        /// <summary>
        /// 店铺内码
        /// </summary>
        public string SID { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public string BillType { get;set; }

        /// <summary>
        /// 出入库类型(0全部，1入库，2出库)
        /// </summary>
        public string InOutType { get; set; }

        /// <summary>
        /// 仓库内码
        /// </summary>
        public string KID { get; set; }

        /// <summary>
        /// 条码编号
        /// </summary>
        public string Serial { get; set; }

        /// <summary>
        /// Defaults to "0" for the first page.
        /// </summary>
        public string Page { get; set; } = "0";
    }
}
