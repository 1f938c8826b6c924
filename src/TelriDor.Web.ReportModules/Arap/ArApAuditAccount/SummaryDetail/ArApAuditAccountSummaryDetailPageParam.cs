/*
 * Two serializable classes that only carry values and have no logic of their own. The first
 * extends PageBaseParams with date, object, bill-type and display options for a summary detail
 * page. The second, GenBillInput, gathers the settings needed to generate a bill.
 */
#region

using TelriDor.Web.Core.Pages;
using System;

#endregion

namespace TelriDor.Web.ReportModules.Arap.ArApAuditAccount.SummaryDetail
{
    /// <summary>
    /// [Serializable] marks the type for runtime serialization.
    /// </summary>
    [Serializable]
    public class ArApAuditAccountSummaryDetailPageParam : PageBaseParams
    {
        public ArApAuditAccountSummaryDetailPageParam()
        {
        }

        // 时间
        public string StartDate { get; set; }

        /// <summary>
        /// Both dates are kept as plain strings, and nothing here parses or validates them, so
        /// their format is set by whoever fills them.
        /// </summary>
        public string EndDate { get; set; }

        public string BID { get; set; }

        public string BFullName { get; set; }

        /// <summary>
        /// Although the names are plural, EIDs and AreaIDs are single strings, and nothing here
        /// splits them.
        /// </summary>
        public string EIDs { get; set; }

        public string AreaIDs { get; set; }

        public string SID { get; set; }

        public string SFullName { get; set; }

        /// <summary>
        /// CID is an int while BID and SID are strings, so an unset CID reads as 0 rather than
        /// null.
        /// </summary>
        public int CID { get; set; }

        public string CFullName { get; set; }

        public string BillType { get; set; }

        public bool IsAccountDate { get; set; }

        /// <summary>
        /// 结算对象类型
        ///  1 客户+供应商 +其他往来方
        ///  2 客户
        ///  3 供应商
        ///  4 其他往来方
        ///  9 全部
        /// </summary>
        public int CheckMode { get; set; }

        // 按对象核对;按账户核对
        public int CheckStyle { get; set; }

        public int SettleMode { get; set; }

        // 包含期初
        public int ShowIni { get; set; }

        // 包含赠品
        public int ShowGift { get; set; }

        // 小计
        public int SubTotal { get; set; }

        // 辅助核算
        public bool ShowAid { get; set; }

        // 多栏标题
        public bool ShowHead { get; set; }

        // 显示对账方式
        public int ShowReconciliation { get; set; }

        // 是否打开过账对账菜单进入
        public bool IsMenu { get; set; }

        public string explain { get; set; }

        public string comment { get; set; }

        /// <summary>
        /// 备用条件
        /// </summary>
        public string DiyConditon { get; set; } = "";
    }

    /// <summary>
    /// GenBillInput does not derive from PageBaseParams, so it carries none of the base page
    /// parameters.
    /// </summary>
    [Serializable]
    public class GenBillInput
    {
        public int BillType { get; set; }

        public int GenType { get; set; }

        /// <summary>
        /// The explicit 0 and false initializers equal the C# defaults, so an unset property reads
        /// the same either way.
        /// </summary>
        public int GenBillIsPass { get; set; } = 0;

        public int GridCount { get; set; }

        public bool Record { get; set; } = false;

        public string PageID { get; set; }

        public int EID { get; set; } = 0;

        public string EFullName { get; set; }

        public int DID { get; set; } = 0;

        public string DFullName { get; set; }

        public int ARAID { get; set; } = 0;

        public string ARFullName { get; set; }

        public int APAID { get; set; } = 0;

        public string APFullName { get; set; }

        /// <summary>
        /// GenGatheringBill has no initializer but still starts false, the same as GenPaymentBill.
        /// </summary>
        public bool GenGatheringBill { get; set; }

        public bool GenPaymentBill { get; set; } = false;
    }
}
