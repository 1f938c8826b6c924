namespace TelriDor.VelraLia.Dto.Output.MainData
{
    /// <summary>
    /// 定义 key value 结构体
    /// </summary>
    public class PriceKeyValueModel
    {
        /// <summary>
        /// 价格标识
        /// </summary>
        public string PriceType { get; set; } = "";
        

        /// <summary>
        /// 价格值
        /// </summary>
        public string PriceValue{ get; set; } = "";
    }
}
