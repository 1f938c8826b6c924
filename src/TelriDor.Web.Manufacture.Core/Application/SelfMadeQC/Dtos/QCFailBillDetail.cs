using Galbenia.Web.Ajax;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models.Bill;
using System;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.Models;
using AutoMapper;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeQC.Dtos
{
    /// <summary>
    /// 不合格原因明细Dtos。
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class QCFailBillDetail : BillBase_DetailsModel
    {
        /// <summary>
        /// 质检单RelativeRowID。       
        /// </summary>    
        public string RelativeRowID { get; set; }

        /// <summary>
        /// 销售单据Code。
        /// </summary>
        public string SaleOrderCode { get; set; }
        /// <summary>
        /// 销售单据BillNumberID。
        /// </summary>
        public string SaleOrderBillNumberID { get; set; }
        /// <summary>
        /// 生产计划BillNumberId。
        /// </summary>
        public int TaskBillNumberID { get; set; }
        /// <summary>
        /// 生产计划Id。
        /// </summary>
        public int TaskBillID { get; set; }
        /// <summary>
        /// 生产计划Type类型。
        /// </summary>
        public int TaskBillType { get; set; }
        /// <summary>
        /// 生产计划Code。     
        /// </summary>
        public string TaskBillCode { get; set; }
        /// <summary>
        /// 引用上游BillNumberID。     
        /// </summary>
        public long FromBillNumberID { get; set; }
        /// <summary>
        /// 引用上游BillID。     
        /// </summary>
        public int FromBillID { get; set; }
        /// <summary>
        /// 引用上游Billtype类型。     
        /// </summary>
        public int FromBillType { get; set; }
        /// <summary>
        /// 引用上游Billcode。     
        /// </summary>
        public string FromBillCode { get; set; }
        /// <summary>
        /// 安排单Id。     
        /// </summary>
        public int DispatchBillID { get; set; }
        /// <summary>
        /// 安排单BillNumberId。     
        /// </summary>
        public long DispatchBillNumberID { get; set; }
        /// <summary>
        /// 安排单Typ类型。     
        /// </summary>
        public int DispatchBillType { get; set; }
        /// <summary>
        /// 安排单BillCode。     
        /// </summary>
        public string DispatchBillcode { get; set; }
        /// <summary>
        /// 表是否草稿。     
        /// </summary>
        public bool Draft { get; set; } = false;
        /// <summary>
        /// 是否红冲。     
        /// </summary>
        public int RedWord { get; set; }
        /// <summary>
        /// 质检人Id。     
        /// </summary>
        public int PID { get; set; }
        /// <summary>
        /// 质检人Code。     
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 质检人姓名。     
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 第一数量。     
        /// </summary>
        public decimal Qty { get; set; }
        /// <summary>
        /// 第二数量。     
        /// </summary>
        public decimal FloatQty { get; set; }
        /// <summary>
        /// 不合格原因Type。     
        /// </summary>
        public Int32 FailType { get; set; }
        /// <summary>
        /// 不合格原因。     
        /// </summary>
        public string FailResult { get; set; }
        /// <summary>
        /// 达成量。     
        /// </summary>
        public decimal ReachQty { get; set; }
        /// <summary>
        /// 第二达成数量。     
        /// </summary>
        public decimal ReachFloatQty { get; set; }
        /// <summary>
        /// 备注。     
        /// </summary>
        public string Remarks { get; set; }
        /// <summary>
        /// 第二单位ID。       
        /// </summary>
        public int FloatUID { get; set; }
        /// <summary>
        /// 第二换算率。       
        /// </summary>
        public string FloatUnitRate { get; set; }
        /// <summary>
        /// 质检标准Code。       
        /// </summary>   
        public string PQBillcode { get; set; }

        /// <summary>
        /// 是否从已存在单据引用。     
        /// </summary>    
        public bool IsBillRefer { get; set; } = false;
    }
}
