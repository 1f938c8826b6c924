using TelriDor.Web.Models;
using System.Collections.Generic;

namespace TelriDor.Web.BillPublicService.RedWord
{

    /// <summary>
    /// 红冲其他不相关单据用
    /// </summary>
    public class RedWordPageParams
    {
        /// <summary>
        /// 主键ID
        /// BillnumberId
        /// EID
        /// 红冲原因
        /// </summary>
        public long BillnumberId { get; set; } = 0;


        /// <summary>
        /// 单据类型
        /// PUR_PurchaseOrderM
        ///SAM_DeliveryNoteM
        /// </summary>
        public BillType BillType { get; set; }




        /// <summary>
        /// Company the document belongs to. Unlike BillnumberId, it has no initializer, so it stays
        /// 0 unless the caller sets it, and SkipConfirmEnums stays null unless assigned.
        /// </summary>
        public long EID { get; set; }


        /// <summary>
        /// 全部从新修改
        /// </summary>
        public bool IsAllMofiy { get; set; } = false;

        /// <summary>
        /// 红冲理由，操作日志显示
        /// </summary>
        public string RedReason { get; set; } = string.Empty;

        /// <summary>
        /// 所有跳过确认的枚举
        /// </summary>
        public List<SkipConfirmEnum> SkipConfirmEnums { get; set; }

    }
}
