using System;
using Galbenia.Web.Ajax;
using TelriDor.Web.Models.Bill;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractQC.Dtos
{
    /// <summary>
    /// Inspection-item row, one per checked item with the inspector, handler and department who
    /// recorded it.
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class QCItemsDetail : BillBase_DetailsModel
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
        public long TaskBillNumberID { get; set; }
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
        /// 最后运转生产任务单标识
        /// </summary>
        public int DispatchBillID { get; set; }
        /// <summary>
        /// 最后运转生产任务单单据号
        /// </summary>
        public long DispatchBillNumberID { get; set; }
        /// <summary>
        ///最后运转生产任务单类型
        /// </summary>
        public int DispatchBillType { get; set; }
        /// <summary>
        /// 最后运转生产任务单编码
        /// </summary>
        public string DispatchBillcode { get; set; }


        /// <summary>
        /// PQ人员标识
        /// </summary>
        public int PQID { get; set; }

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
        /// PQ人员编码
        /// </summary>
        public string PQUsercode { get; set; }

        /// <summary>
        /// 具体数据
        /// </summary>
        public string PQFullname { get; set; }
        /// <summary>
        /// 员工标识
        /// </summary>
        public int Eid { get; set; }

        /// <summary>
        /// 员工名称
        /// </summary>
        public string EFullname { get; set; }
        /// <summary>
        /// 部门人员标识
        /// </summary>
        public int Did { get; set; }

        /// <summary>
        /// 具体数据
        /// </summary>
        public string DFullname { get; set; }

        /// <summary>
        /// 送检
        /// </summary>
        public decimal Qty { get; set; }

        /// <summary>
        /// 送检辅助数
        /// </summary>
        public decimal FloatQty { get; set; }

        /// <summary>
        /// 合格数
        /// </summary>
        public decimal QualifiedQty { get; set; }

        /// <summary>
        /// 不合格数
        /// </summary>
        public decimal FailQty { get; set; }


        /// <summary>
        /// 合格辅助数
        /// </summary>
        public decimal qualifiedfloatqty { get; set; }


        /// <summary>
        /// 不合格辅助数
        /// </summary>
        public decimal FailFloatQty { get; set; }

        /// <summary>
        /// 备注 
        /// </summary>

        public string Remarks { get; set; }
        /// <summary>
        /// 检验结果
        /// </summary>
        public string FailResult { get; set; }


        /// <summary>
        /// 人员编码
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 人员姓名
        /// </summary>
        public string FullName { get; set; }
        #region 单据参照
        /// <summary>
        /// Marks the row as taken from a referenced bill.
        /// </summary>
        public bool IsBillRefer { get; set; }

        /// <summary>
        /// Inspection standard text for the item.
        /// </summary>
        public string PQNorm { get; set; }
        #endregion
    }
}
