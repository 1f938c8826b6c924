using System;

namespace TelriDor.Web.CoreModules.UI.Tools.AuditCheck
{
    /// <summary>
    /// Index row for one bill, read by CheckBasInfo before any check runs. Each validation step
    /// reads only the identifiers its bill type uses; the other fields may hold zero.
    /// </summary>
    public class BillIndexDto
    {

        /// <summary>
        /// 单据唯一值
        /// </summary>
        public long BillNumberID { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }
        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 单据日期
        /// </summary>
        public DateTime BillDate { get; set; }

        /// <summary>
        /// 金额
        /// </summary>
        public decimal NTotalMoney { get; set; }
        /// <summary>
        /// 是否审核
        /// 1-未审核
        /// 2-审核中
        /// 3-审核完成
        /// </summary>
        public int IfAudit { get; set; }
        /// <summary>
        /// 是否自动产生调拨出库单
        /// 0-不是
        /// 1-是
        /// </summary>
        public bool IsAutoGenerateMaterBill { get; set; }
        /// <summary>
        /// 是否草稿
        /// false-否
        /// true-是
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 往来单位
        /// </summary>
        public int BID { get; set; }
        /// <summary>
        /// 交易往来单位
        /// </summary>
        public int DealBID { get; set; }
        /// <summary>
        /// 经手人
        /// </summary>
        public int EID { get; set; }
        /// <summary>
        /// 部门
        /// </summary>
        public int DID { get; set; }

        /// <summary>
        /// 操作人
        /// </summary>
        public int FeeAID { get; set; }

        /// <summary>
        /// 相关仓库
        /// </summary>
        public int WID { get; set; }
        /// <summary>
        /// 调入仓
        /// </summary>
        public int WInID { get; set; }
        /// <summary>
        /// 调出仓
        /// </summary>
        public int WOutID { get; set; }
        /// <summary>
        /// 仓库
        /// </summary>
        public int KID { get; set; }
        /// <summary>
        /// 调入库
        /// </summary>
        public int KInID { get; set; }
        /// <summary>
        /// 调出库
        /// </summary>
        public int KOutID { get; set; }

        /// <summary>
        /// 制单人
        /// </summary>
        public int Maker { get; set; }
        /// <summary>
        /// 中止状态
        /// </summary>
        public int IsStop { get; set; }
        /// <summary>
        /// 完成状态
        /// </summary>
        public int Isdone { get; set; }
        /// <summary>
        /// 转单状态
        /// </summary>
        public int IsAsk { get; set; }
        /// <summary>
        /// 采购状态
        /// </summary>
        public int IsBuy { get; set; }
        /// <summary>
        /// 下单状态
        /// </summary>
        public int IsOrder { get; set; }
        /// <summary>
        /// 引用状态
        /// </summary>
        public int IsBillRefer { get; set; }
        /// <summary>
        /// 引用状态
        /// </summary>
        public int IsGoodsBillRefer { get; set; }
        /// <summary>
        /// 引用状态
        /// </summary> 
        public int isrequest { get; set; }
        /// <summary>
        /// 引用状态
        /// </summary>
        public int IsMRPRefer { get; set; }

        /// <summary>
        /// 引用状态
        /// </summary>
        public int IsBuyOrderRefer { get; set; }

        /// <summary>
        /// 引用状态
        /// </summary>
        public int IsBuyBillRefer { get; set; }
        /// <summary>
        /// 引用状态
        /// </summary>
        public int IsSelfMadeTaskRefer { get; set; }
        /// <summary>
        /// 引用状态
        /// </summary>
        public int IsSubcontractTaskRefer { get; set; }
        /// <summary>
        /// 引用状态
        /// </summary>
        public int IsMoneyBillRefer { get; set; }
        /// <summary>
        /// 引用状态
        /// </summary>
        public int IsAllotBillRefer { get; set; }
    }

    /// <summary>
    /// Outcome returned to the caller of a check. Issuccess false means the bill did not enter
    /// approval, and Message says why. AuditType is compared against "WaitAudit" to decide whether
    /// the maker's automatic approval runs.
    /// </summary>
    public class AuditResult
    {
        /// <summary>
        /// 是否审核成功
        /// </summary>
        public bool Issuccess { get; set; }
        /// <summary>
        /// 审核类型
        /// </summary>
        public string AuditType { get; set; }
        /// <summary>
        /// 提示信息
        /// </summary>
        public string Message { get; set; }

    }
}
