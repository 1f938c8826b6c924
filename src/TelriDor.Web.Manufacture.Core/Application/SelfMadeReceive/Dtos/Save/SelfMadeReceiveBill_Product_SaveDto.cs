using TelriDor.Web.BillPublicService.UserDefine;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive.Dtos.Save
{
    /// <summary>
    /// 自制入库 自制入库单产成品 保存
    /// </summary>
    public class SelfMadeReceiveBill_Product_SaveDto : SelfMadeReceiveBillProductEntity
    {
        #region 计量

        #endregion

        #region 段信息

        #endregion

        #region 实际物流方案

        #endregion

        #region 辅助包装物信息

        #endregion

        #region 批次

        #endregion

        #region 源单自定义项

        #endregion

        #region 分录自定义
        /// <summary>
        /// 自定义1
        /// </summary>
        public int? UDF001 { get; set; }
        /// <summary>
        /// 自定义2
        /// </summary>
        public int? UDF002 { get; set; }
        /// <summary>
        /// 自定义3
        /// </summary>
        public int? UDF003 { get; set; }
        #endregion
    }
}
