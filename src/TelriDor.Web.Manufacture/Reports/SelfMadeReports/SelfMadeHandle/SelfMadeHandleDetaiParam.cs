using TelriDor.Web.Core.Pages;
using System;
namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.SelfMadeHandle
{
    /// <summary>
    /// Shared by the detail and material data sources; each reads only the fields it needs.
    /// </summary>
    [Serializable]
    public class SelfMadeHandleDetaiParam : PageBaseParams
    {
        #region 属性

        /// <summary>
        /// 开始时间
        /// </summary>
        public string StartDate { get; set; }

        /// <summary>
        /// 工单单号
        /// </summary>
        public string OrderBillcode { get; set; }
       
        /// <summary>
        /// 任务单号
        /// </summary>
        public string TaskBillcode { get; set; }
        /// <summary>
        /// 派工单据号
        /// </summary>
        public string DispatchBillcode { get; set; }
        /// <summary>
        /// 结束时间
        /// </summary>
        public string EndDate { get; set; }

        /// <summary>
        /// 单据号
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 仓储部门
        /// </summary>
        public string WID { get; set; }

        /// <summary>
        /// 职员id
        /// </summary>
        public string EID { get; set; }

        /// <summary>
        /// 部门id
        /// </summary>
        public string PID { get; set; }

        /// <summary>
        /// 部门类别
        /// </summary>
        public string PCID { get; set; }

        /// <summary>
        /// 品牌
        /// </summary>
        public string BrandID { get; set; }

        /// <summary>
        /// 工序
        /// </summary>
        public string ProcedureId { get; set; }

        /// <summary>
        /// 下道工序
        /// </summary>
        public string NextPrId { get; set; }

        /// <summary>
        /// 工序所属仓储部门
        /// </summary>
        public string ProcWids { get; set; }

        /// <summary>
        /// 下道工序所属仓储部门
        /// </summary>
        public string NextWids { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 注释
        /// </summary>
        public string Explain { get; set; }

        public string Comment { get; set; }

        public string AuditState { get; set; }
        public string AbortState { get; set; }
        public string DoneState { get; set; }
        public string ProcedureType { get; set; }
        public string AllowOverMove { get; set; }
        
        public string ProcedureStatus { get; set; }
        
        public bool HasZero { get; set; }
        /// <summary>
        /// 工单报表类型 0 父级 1 子级
        /// </summary>
        public int ShowType { get; set; }

        /// <summary>
        /// 自增长id
        /// </summary>
        public int Id { get; set; }
        public string DiyConditon { get; set; } = "";
        /// <summary>
        /// 自制工序交接单编号id
        /// </summary>
        public string BillNumberID { get; set; }
        public string Filter { get; set; }
        public string BillCodes { get; set; }
        #endregion
    }
}
