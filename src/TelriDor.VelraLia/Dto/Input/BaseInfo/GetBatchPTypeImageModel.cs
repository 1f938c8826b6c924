namespace TelriDor.VelraLia.Dto.Input.BaseInfo
{
    /// <summary>
    /// 批量获取商品图片
    /// </summary>
    public class GetBatchPTypeImageModel : PubReqDataModel
    {

        /// <summary>
        /// 商品ID集合，多个ID之间已逗号分割
        /// </summary>
        public string PIDs { get; set; }

        /// <summary>
        /// 是否拿一张显示 0所有的 1第一张默认图片
        /// </summary>
        public string FirstImage { get; set; }
    }
}
