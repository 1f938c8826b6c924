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
    /// 质检项目明细Dtos。
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class QCItemsDetail : BillBase_DetailsModel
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
        public long TaskBillNumberID { get; set; }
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
        /// 质检项目id       
        /// </summary>
        public int PQID { get; set; }
        /// <summary>
        /// 表是否草稿。     
        /// </summary>
        public bool Draft { get; set; } = false;
        /// <summary>
        /// 是否红冲。     
        /// </summary>
        public int RedWord { get; set; }
        /// <summary>
        /// 质检Id。     
        /// </summary>
        public int PID { get; set; }
        /// <summary>
        /// 质检Code。     
        /// </summary>
        public string PQUsercode { get; set; }
        /// <summary>
        /// 质检姓名。     
        /// </summary>
        public string PQFullname { get; set; }
        /// <summary>
        /// 检验人员Id。     
        /// </summary>
        public int Eid { get; set; }
        /// <summary>
        /// 检验人员姓名。     
        /// </summary>
        public string EFullname { get; set; }
        /// <summary>
        /// 检验人员部门Id。     
        /// </summary>
        public int Did { get; set; }
        /// <summary>
        /// 检验人员部门姓名。     
        /// </summary>
        public string DFullname { get; set; }
        /// <summary>
        /// 第一数量。     
        /// </summary>
        public decimal Qty { get; set; }
        /// <summary>
        /// 第二数量。     
        /// </summary>
        public decimal FloatQty { get; set; }
        /// <summary>
        /// 合格量。     
        /// </summary>
        public decimal QualifiedQty { get; set; }
        /// <summary>
        /// 不合格量。     
        /// </summary>
        public decimal FailQty { get; set; }
        /// <summary>
        /// 合格的二数量。     
        /// </summary>
        public decimal qualifiedfloatqty { get; set; }
        /// <summary>
        /// 不合格的二数量。     
        /// </summary>
        public decimal FailFloatQty { get; set; }
        /// <summary>
        /// 不合格原因。     
        /// </summary>
        public string FailResult { get; set; }
        /// <summary>
        /// 备注。     
        /// </summary>
        public string Remarks { get; set; }
        /// <summary>
        /// 质检员工Code。     
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 质检员工姓名。     
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 是否从已存在单据引用。     
        /// </summary>    
        public bool IsBillRefer { get; set; }
        /// <summary>
        /// 质检标准。
        /// </summary>
        public string PQNorm { get; set; }
    }
}
