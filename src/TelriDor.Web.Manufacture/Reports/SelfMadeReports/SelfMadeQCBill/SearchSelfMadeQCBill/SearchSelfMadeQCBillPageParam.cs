using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.SelfMadeQCBill.SearchSelfMadeQCBill
{
    /// <summary>
    /// Filters for searching quality-inspection bills; serialized with the page state.
    /// </summary>
    [Serializable]
    public class SearchSelfMadeQCBillPageParam : PageBaseParams
    {
        /// <summary>
        /// Defaults to 2 when the page does not set a status.
        /// </summary>
        public int SID { get; set; } = 2;
        /// <summary>
        /// 操作员ID
        /// </summary>
        public int OperatorID { get; set; }
        /// <summary>
        /// 初始化页面时，单据类型
        /// </summary>
        public int BillType { get; set; }
        /// <summary>
        /// 初始化页面时，单据号
        /// </summary>
        public long BillNumberID { get; set; }
        /// <summary>
        /// 日期范围（开始日期）
        /// </summary>
        public string StartDate { get; set; }
        /// <summary>
        /// 日期范围（结束日期）
        /// </summary>
        public string EndDate { get; set; }
        /// <summary>
        /// 单据状态
        /// </summary>
        public string SIDs { get; set; }
        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 来源单
        /// </summary>
        public string OrderBillCode { get; set; }

        /// <summary>
        /// 客供领料单单号
        /// </summary>
        public string PQSendBillCode { get; set; }
        /// <summary>
        /// 任务单号【流水号】
        /// </summary>
        public string TaskBillCode { get; set; }
        /// <summary>
        /// 经办人
        /// </summary>
        public string EIDs { get; set; }
        /// <summary>
        /// 部门
        /// </summary>
        public string DIDs { get; set; }
        /// <summary>
        /// 入库仓
        /// </summary>
        public string WIDs { get; set; }
        /// <summary>
        /// 物料类型
        /// </summary>
        public string StockTypeIds { get; set; }
        /// <summary>
        /// 货品类型
        /// </summary>
        public string PTypeIDs { get; set; }
        /// <summary>
        /// 商品ID
        /// </summary>
        public string PIDs { get; set; }
        /// <summary>
        /// 品牌
        /// </summary>
        public string BrandIDs { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// 款号
        /// </summary>
        public string Explain { get; set; }

        /// <summary>
        /// 订单完成状态
        /// </summary>
        public int OrderState { get; set; }

        /// <summary>
        /// 首次搜索
        /// </summary>
        public bool IsSkipFirstSearch { get; set; } = true;

        /// <summary>
        /// 自定义查询条件
        /// </summary>
        public string DiyConditon { get; set; } = "";
    }
}
