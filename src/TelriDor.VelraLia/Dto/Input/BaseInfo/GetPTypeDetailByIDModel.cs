namespace TelriDor.VelraLia.Dto.Input.BaseInfo
{
    /// <summary>
    /// 获取商品详细信息表
    /// </summary>
    public class GetPTypeDetailByIDModel : PubReqDataModel
    {

        /// <summary>
        /// 商品ID
        /// </summary>
        public string PID { get; set; }

        /// <summary>
        /// 是否获取图片数据 0不获取 1获取
        /// </summary>
        public string HasImageData { get; set; }
    }
}
