using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CommonModules.Loaders
{
    [Serializable]
    public class SearchSourcePageParams : PageBaseParams
    {

        /// <summary>
        /// Target bill type being filled; SearchSourceBill treats 419 as outbound.
        /// </summary>
        public int BillType { get; set; }
        //
        // 摘要:
        //     源单类型
        public int FromBillType { get; set; }

        //
        // 摘要:
        //     源单名称
        public string FromBillName { get; set; }
        //
        // 摘要:
        //     供应商编号
        public string STypeId { get; set; }
        //
        // 摘要:
        //     供应商名称
        public string SFullName { get; set; }

        //
        // 摘要:
        //     源单号
        public string FromBillCode { get; set; }

        //
        // 摘要:
        //     操作员编号
        public string ETypeID { get; set; }
        //
        // 摘要:
        //     操作员名称
        public string EFullName { get; set; }
        //
        // 摘要:
        //     仓库名称
        public string KFullName { get; set; }

        //
        // 摘要:
        //     摘要
        public string Explain { get; set; }

        //
        // 摘要:
        //     备注
        public string Comment { get; set; }

        //
        // 摘要:
        //     开始时间
        public string StartDate { get; set; }

        //
        // 摘要:
        //     结束时间
        public string EndDate { get; set; }

        //
        // 摘要:
        //     源单状态 3 为非作废
        public int BillState { get; set; }

        //
        // 摘要:
        //     物品编码
        public string PTypeId { get; set; }

        //
        // 摘要:
        //     传2请购单带入
        public string Flag { get; set; }

        //
        // 摘要:
        //     客户编号
        public string BTypeId { get; set; }

        //
        // 摘要:
        //     审核人ID
        public string Checke { get; set; }

        //
        // 摘要:
        //     2未完成1已完成
        public int IfComplete { get; set; }

        //
        // 摘要:
        //     0不进行过滤 否则进行过滤
        public string BillNumberIds { get; set; }

        //
        // 摘要:
        //     仓库编号
        public string KTypeId { get; set; }

    }
}
