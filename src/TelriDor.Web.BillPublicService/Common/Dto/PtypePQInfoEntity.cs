namespace TelriDor.Web.BillPublicService.Common.Dto
{
    /// <summary>
    /// 负责自动获取单位和条码用法相关参数（商品不换算模式）
    /// </summary>
    public class PtypePQInfoEntity
    {
        /// <summary>
        /// 商品
        /// </summary>
        public int PID { get; set; }
        /// <summary>
        /// 商品辅助单位比例
        /// </summary>
        public decimal PQRatio { get; set; }
        /// <summary>
        /// 商品辅助单位类型
        /// </summary>
        public int PQType { get; set; }
    }
}
