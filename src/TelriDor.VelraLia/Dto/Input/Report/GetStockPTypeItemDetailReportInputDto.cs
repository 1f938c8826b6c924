namespace TelriDor.VelraLia.Dto.Input.Report
{
    /// <summary>
    /// 获取商品序列库存明细报表
    /// </summary>
    public  class GetStockPTypeItemDetailReportInputDto:PubReqDataModel
    {
        /// <summary>
        /// 店铺内码
        /// </summary>
        public string STypeID { get; set; }

        /// <summary>
        /// 仓库内码
        /// </summary>
        public string KTypeID { get; set; }

        /// <summary>
        ///商品内码
        /// </summary>
        public string PTypeID { get; set; }

       /// <summary>
       /// 序列商品ID集合
       /// </summary>
        public string ItemIDs { get; set; }

        /// <summary>
        /// 页码
        /// </summary>
        public string Page { get; set; }
       
    }
}
