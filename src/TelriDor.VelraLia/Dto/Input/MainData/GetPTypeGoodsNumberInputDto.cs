namespace TelriDor.VelraLia.Dto.Input.MainData
{
    /// <summary>
    /// 获取批号数据
    /// </summary>
    public class GetPTypeGoodsNumberInputDto : PubReqDataModel
    {
        /// <summary>
        /// 店铺内码（1进销存店，2销售店铺）
        /// </summary>
        public string SID { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public string BillType { get; set; }

        /// <summary>
        /// 仓库内码
        /// </summary>
        public string KID { get; set; }

        /// <summary>
        /// 库位内码
        /// </summary>
        public string CargoID { get; set; }

        /// <summary>
        /// 商品内码
        /// </summary>
        public string PID { get; set; }

        /// <summary>
        /// 页码
        /// </summary>
        public string Page { get; set; }
    }
}
