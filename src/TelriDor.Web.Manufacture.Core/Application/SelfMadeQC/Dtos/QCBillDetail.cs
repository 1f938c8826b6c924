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
    /// 质检单明细Dtos。
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class QCBillDetail : BillBase_DetailsModel, IPtypeEntityAgreeOn_Int, IPtypePropertyAgreeOn
    {
        /// <summary>
        /// 反审核时是否已被发货质检单关联
        /// </summary>
        public bool IsRejectBillRefer { get; set; }
        /// <summary>
        /// 行业公式达成单位换算率。
        /// </summary>
        public decimal PQReachFloatUnitRate { get; set; }
        /// <summary>
        /// 销售单据Code。
        /// </summary>
        public string SaleOrderCode { get; set; }
        /// <summary>
        /// 销售单据BillNumberID。
        /// </summary>
        public string SaleOrderBillNumberID { get; set; }
        /// <summary>
        /// 来源生产计划BillBumberId。
        /// </summary>
        public long TaskBillNumberID { get; set; }
        /// <summary>
        /// 来源生产计划Id。
        /// </summary>
        public int TaskBillID { get; set; }
        /// <summary>
        /// 来源生产计划ype类型
        /// </summary>
        public int TaskBillType { get; set; }
        /// <summary>
        /// 来源生产计划Code。     
        /// </summary>
        public string TaskBillCode { get; set; }
        /// <summary>
        /// 商品货号。     
        /// </summary>
        public string GoodsNumber { get; set; }
        /// <summary>
        /// 生产日期。     
        /// </summary>
        public string ProduceDate { get; set; }
        /// <summary>
        /// 有效期至。     
        /// </summary>
        public string ValidDate { get; set; }
        /// <summary>
        ///   引用上游BillNumberID。     
        /// </summary>
        public long FromBillNumberID { get; set; }
        /// <summary>
        ///   引用上游BillID。     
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
        /// 成本方法。
        /// </summary>
        public int CostingMethod { get; set; }
        /// <summary>
        /// 是否序列号。     
        /// </summary>
        public int IfSerial { get; set; }
        /// <summary>
        /// 序列号长度。     
        /// </summary>
        public int SerialLength { get; set; }
        /// <summary>
        /// 是否服务类。     
        /// </summary>
        public bool IsService { get; set; }
        /// <summary>
        /// 是否启用批次有效期。     
        /// </summary>
        public bool IfUseGoodsNum { get; set; }
        /// <summary>
        /// 货品TypeId。     
        /// </summary>
        public int ItemTypeID { get; set; }
        /// <summary>
        /// 货品ID。     
        /// </summary>
        public int ItemID { get; set; }
        /// <summary>
        /// 货品名称。     
        /// </summary>
        public string ItemName { get; set; }
        /// <summary>
        /// 第一单位名称。     
        /// </summary>
        public string Unit { get; set; }
        /// <summary>
        /// 行业公式达成量。     
        /// </summary>
        public decimal? PQReachqty { get; set; }
        /// <summary>
        /// 行业公式营运达成单位name。     
        /// </summary>   
        public string FloatUnit { get; set; }
        /// <summary>
        /// 行业公式营运单位ID。     
        /// </summary>   
        public int FloatUID { get; set; }
        /// <summary>
        /// 行业公式营运达成量=（营运合格量+营运不合格量）           
        /// </summary>  
        public decimal? PQReachFloatqty { get; set; }
        /// <summary>
        /// 行业公式类型。     
        /// </summary>
        public int PQType { get; set; }
        /// <summary>
        /// 行业公式计算基数。    
        /// </summary>
        public decimal PQRatio { get; set; }
        /// <summary>
        /// 第一数量。     
        /// </summary>
        public decimal Qty { get; set; }
        /// <summary>
        /// 合格量。     
        /// </summary>
        public decimal QualifiedQty { get; set; }
        /// <summary>
        /// 不合格量。     
        /// </summary>
        public decimal FailQty { get; set; }
        /// <summary>
        /// 第二数量。     
        /// </summary>
        public decimal FloatQty { get; set; }
        /// <summary>
        /// 第二换算率。        
        /// </summary>   
        public decimal FloatUnitRate { get; set; }
        /// <summary>
        /// 合格的二数量。     
        /// </summary>
        public decimal QualifiedFloatQty { get; set; }
        /// <summary>
        /// 不合格的二数量。      
        /// </summary>
        public decimal? FailFloatQty { get; set; }
        /// <summary>
        /// 达成量。     
        /// </summary>
        public decimal? ReachQty { get; set; }
        /// <summary>
        /// 第二达成数量。     
        /// </summary>
        public decimal ReachFloatQty { get; set; }
        /// <summary>
        /// 质检标准Code。       
        /// </summary>   
        public string PQBillcode { get; set; }
        /// <summary>
        /// 质检单RelativeRowID。       
        /// </summary>    
        public string RelativeRowID { get; set; }
        /// <summary>
        /// 备注。     
        /// </summary>
        public string Remarks { get; set; }

        ///<summary>
        /// 是否从已存在单据引用。     
        ///</summary>    
        public bool IsBillRefer { get; set; } = false;
        /// <summary>
        /// 来源生产报工 自制件生产合格数量。
        /// </summary>
        public decimal SelfMadeQty { get; set; } = 0;
        /// <summary>
        /// 来源生产报工 自制件生产合格第二数量。
        /// </summary>
        public decimal SelfMadeFloatQty { get; set; } = 0;
    }
}
