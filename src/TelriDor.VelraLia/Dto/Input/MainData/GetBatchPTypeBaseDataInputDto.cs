namespace TelriDor.VelraLia.Dto.Input.MainData
{
    /// <summary>
    /// 批量获取商品基本信息数据输入
    /// </summary>
    public class GetBatchPTypeBaseDataInputDto: PubReqDataModel
    {
        /// <summary>
        /// 商品内码(多个以;号分隔)
        /// </summary>
        public string PIDs { get; set; }
    }
}
