namespace TelriDor.VelraLia.Dto.Input.LegWork
{
    /// <summary>
    /// 获取图片详情
    /// </summary>
    public class GetImageBillDataDetailModel:PubReqDataModel
    {
        /// <summary>
        /// 单据ID
        /// </summary>
        public string BillID { get; set; }
    }
}
