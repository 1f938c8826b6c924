using System;
using Galbenia.Web.Ajax;
using TelriDor.Web.Models.Bill;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractQC.Dtos
{
    /// <summary>
    /// Failure row: records how a failed quantity is handled through FailType and where it is
    /// returned through the Dispatch fields.
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class QCFailBillDetail : Web.Models.Bill.BillBase_DetailsModel
    {
        /// <summary>
        ///  行标识
        /// </summary>
        public string RelativeRowID { get; set; }
        /// <summary>
        /// 销售订单单据编码
        /// </summary>
        public string SaleOrderCode { get; set; }
        /// <summary>
        /// 销售订单单据号
        /// </summary>
        public string SaleOrderBillNumberID { get; set; }
        /// <summary>
        /// 生产任务单单据号
        /// </summary>
        public int TaskBillNumberID { get; set; }
        /// <summary>
        /// 生产任务单单据编码
        /// </summary>
        public int TaskBillID { get; set; }
        /// <summary>
        ///生产任务单类型
        /// </summary>
        public int TaskBillType { get; set; }
        /// <summary>
        /// 生产任务单编码
        /// </summary>
        public string TaskBillCode { get; set; }
        /// <summary>
        /// 源单据单据号
        /// </summary>
        public long FromBillNumberID { get; set; }
        /// <summary>
        /// 源单据单据编码
        /// </summary>
        public int FromBillID { get; set; }
        /// <summary>
        /// 源单据类型
        /// </summary>
        public int FromBillType { get; set; }

        /// <summary>
        /// 源单据编码
        /// </summary>
        public string FromBillCode { get; set; }


        /// <summary>
        /// 退回单标识
        /// </summary>
        public int DispatchBillID { get; set; }

        /// <summary>
        /// 退回单单据号
        /// </summary>
        public long DispatchBillNumberID { get; set; }

        /// <summary>
        ///退回单类型
        /// </summary>
        public int DispatchBillType { get; set; }

        /// <summary>
        /// 退回单单据编码
        /// </summary>
        public string DispatchBillcode { get; set; }


        /// <summary>
        /// 是否为草稿
        /// </summary>
        public bool Draft { get; set; }
        /// <summary>
        /// 红蓝单标识
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        /// 具体数据
        /// </summary>
        public int PID { get; set; }

        /// <summary>
        /// 具体数据
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 具体数据
        /// </summary>
        public string FullName { get; set; }


        /// <summary>
        /// 送检数
        /// </summary>
        public decimal Qty { get; set; }

        /// <summary>
        /// 送检辅助数
        /// </summary>
        public decimal FloatQty { get; set; }

        /// <summary>
        /// 类型
        ///0 不合格项不在考虑范围内，外销销售退回，内销委托入库退回。
        ///1 报废。不合格品仓
        ///2 让步接收。待处理仓
        ///3 返工。待处理仓
        ///4 返修。待处理仓
        /// </summary>
        public int FailType { get; set; }

        /// <summary>
        /// 检验结果
        /// </summary>
        public string FailResult { get; set; }


        /// <summary>
        /// 本次退货数量
        /// </summary>
        public decimal ReachQty { get; set; }

        /// <summary>
        /// 本次退货辅助数量
        /// </summary>
        public decimal ReachFloatQty { get; set; }
        /// <summary>
        /// 备注 
        /// </summary>

        public string Remarks { get; set; }
        /// <summary>
        /// 辅助单位ID
        /// </summary>
        public int FloatUID { get; set; }
        /// <summary>
        /// 辅助换算率
        /// </summary>
        public string FloatUnitRate { get; set; }
        /// <summary>
        /// pq通知单编号
        /// </summary>
        public string PQBillcode { get; set; }

        #region 单据参照
        /// <summary>
        /// Same bill-reference flag as on the product row.
        /// </summary>
        public bool IsBillRefer { get; set; }
        #endregion
    }
}
