using System.Collections.Generic;
using TelriDor.Web.Models;
using TelriDor.Web.BillPublicService.UserDefine;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive.Dtos.LoadBill
{
    /// <summary>
    /// 自制入库 自制入库单 查询
    /// </summary>
    [BillNumber(BillMajorType.Produce, BillMinorType.SelfMadeReceive, BillType.SELFMADE_RECEIVEBILL_VCHTYPE, BillType.SELFMADE_RECEIVEBILL_VCHTYPE)]
    [FunctionPermission("SELFMADE_RECEIVEBILL", "SELFMADE_RECEIVEBILL_VIEW")]
    public class SelfMadeReceiveBillIndex_LoadBillDto : SelfMadeReceiveBillEntity, ILoadBillAppProvider
    {

        #region 附单


        #endregion

        #region 审核流程跟踪

        #endregion
        #region 物流跟踪信息

        #endregion
        #region 实际物流信息


        #endregion
        #region 实际物流方案

        #endregion
        #region 签收信息

        #endregion

        #region 取得审核人设置数据 单据特殊状态

        #endregion


        #region 发票信息

        #endregion
        #region 计量

        #endregion

        #region 自定义表
        #region 自定义类型
        /// <summary>
        /// 自定义1
        /// </summary>
        public  int? UDF001 { get; set; }
        /// <summary>
        /// 自定义2
        /// </summary>
        public  int? UDF002 { get; set; }
        /// <summary>
        /// 自定义3
        /// </summary>
        public  int? UDF003 { get; set; }
        #endregion
        /// <summary>
        /// 产成品自定义字段
        /// </summary>
        public  IList<ProductBillUserDefineEntity> ProductUserDefines { get; set; }
        /// <summary>
        /// 材料自定义字段
        /// </summary>
        public  IList<MaterialBillUserDefineEntity> MaterialUserDefines { get; set; }
        #endregion
    }
}
