namespace TelriDor.VelraLia.Dto.Output
{
    /// <summary>
    /// 合计数量数据
    /// </summary>
    public class SumQtyData
    {
        /// <summary>
        /// 合计数量,如果为null,则赋值为0
        /// </summary>
        public string SumQty { get; set; } = "0";
    }
}
