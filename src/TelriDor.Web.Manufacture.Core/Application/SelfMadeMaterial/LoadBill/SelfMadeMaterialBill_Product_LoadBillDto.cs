using Galbenia.Web.Ajax;
using TelriDor.Web.BillPublicService.GetProcedureMaterial.AgreeOn;
using TelriDor.Web.BillPublicService.GetProcedureMaterial.Entity;
using System;
using System.Collections.Generic;
using TelriDor.Web.Models.Bill;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeMaterial.LoadBill
{
    /// <summary>
    /// Finished-product line of the bill. It also serves as the entity for looking up procedure
    /// materials through IBillProcedureMaterialEntityAgreeOn, so that contract constrains the
    /// members it relies on.
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class SelfMadeMaterialBill_Product_LoadBillDto : BillBase_DetailsModel, IBillProcedureMaterialEntityAgreeOn
    {
        /// <summary>
        /// 业务类型
        /// </summary>
        public int BillType { get; set; }
        /// <summary>
        /// 父链接单号(自制件计划单)
        /// </summary>
        public long TaskBillNumberID { get; set; }
        /// <summary>
        /// 父链接单据类型
        /// </summary>
        public int TaskBillType { get; set; }
        /// <summary>
        /// 父链接ID
        /// </summary>
        public int TaskBillID { get; set; }
        /// <summary>
        /// FromBillNumberID is a long and FromBillID is an int, the same split as TaskBillNumberID
        /// and TaskBillID. Keep these widths when mapping.
        /// </summary>
        public long FromBillNumberID { get; set; }
        /// <summary>
        /// 来源单据类型
        /// </summary>
        public int FromBillType { get; set; }
        /// <summary>
        /// Together with FromBillNumberID and FromBillType, FromBillID identifies the source line.
        /// It is kept separate from the Task* parent link.
        /// </summary>
        public int FromBillID { get; set; }
        /// <summary>
        /// 车间ID
        /// </summary>
        public int WID { get; set; }
        /// <summary>
        /// 车间名称
        /// </summary>
        public string WFullName { get; set; }
        /// <summary>
        /// 仓库ID
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// 自制件计划单号
        /// </summary>
        public string TaskBillCode { get; set; }
        /// <summary>
        /// 自制件计划单日期
        /// </summary>
        public string TaskBillDate { get; set; }
        /// <summary>
        /// 计划单单号
        /// </summary>
        public string PlanBillNumberID { get; set; }
        /// <summary>
        /// 计划单类型
        /// </summary>
        public int PlanBillType { get; set; }
        /// <summary>
        /// 计划单号
        /// </summary>
        public string PlanBillCode { get; set; }
        /// <summary>
        /// 业务员ID
        /// </summary>
        public int EID { get; set; }
        /// <summary>
        /// 业务员名称
        /// </summary>
        public string EfullName { get; set; }
        /// <summary>
        /// 自制件计划类型 1-库存 2-订做
        /// </summary>
        public int SelfMadeType { get; set; }
        /// <summary>
        /// 客户订单单据ID
        /// </summary>
        public string SaleOrderBillNumberID { get; set; }
        /// <summary>
        /// 客户订单单据类型
        /// </summary>
        public int SaleOrderBillType { get; set; }
        /// <summary>
        /// 客户订单号
        /// </summary>
        public string SaleOrderBillcode { get; set; }
        /// <summary>
        /// 客户名称
        /// </summary>
        public string DealFullName { get; set; }
        /// <summary>
        /// 计划数量
        /// </summary>
        public decimal TaskQty { get; set; }
        /// <summary>
        /// 计划辅助数量
        /// </summary>
        public decimal TaskFloatQty { get; set; }
        /// <summary>
        /// 已达成数量
        /// </summary>
        public decimal ReachQty { get; set; }
        /// <summary>
        /// 已达成辅助数量
        /// </summary>
        public decimal ReachFloatQty { get; set; }
        /// <summary>
        /// 产成品数量
        /// </summary>
        public decimal? Qty { get; set; }
        /// <summary>
        /// 辅助单位
        /// </summary>
        public int FloatUID { get; set; }
        /// <summary>
        /// 辅助单位换算率
        /// </summary>
        public decimal FloatUnitRate { get; set; }
        /// <summary>
        /// 辅助单位ID名称
        /// </summary>
        public string FloatUnit { get; set; }
        /// <summary>
        /// 辅助数量
        /// </summary>
        public decimal FloatQty { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }
        /// <summary>
        /// 产品档案ID
        /// </summary>
        public int PID { get; set; }
        /// <summary>
        /// 产品编码
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 产品名称
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 主单位编码
        /// </summary>
        public string MunitCode { get; set; }
        /// <summary>
        /// 项目ID
        /// </summary>
        public int ItemID { get; set; }
        /// <summary>
        /// 项目类型ID
        /// </summary>
        public int ItemTypeid { get; set; }
        /// <summary>
        /// 项目名称
        /// </summary>
        public string ItemName { get; set; }
        /// <summary>
        /// 单位ID
        /// </summary>
        public int UID { get; set; }
        /// <summary>
        /// 单位名
        /// </summary>
        public string unit { get; set; }
        /// <summary>
        /// 成本核算方式 1-平均法 2-先进先出 3-自定义 4-计划价格 
        /// </summary>
        public int CostingMethod { get; set; }
        /// <summary>
        /// 来源产品行ID
        /// </summary>
        public int RelativeProductRowID { get; set; }
        /// <summary>
        /// 自制件计划单ID
        /// </summary>
        public int TaskProductID { get; set; }

        /// <summary>
        /// Batch fields. GoodsNumber, ProduceDate and ValidDate are plain strings, so any date
        /// format comes from whoever fills them.
        /// </summary>
        public bool IfUseGoodsNum { get; set; }
        public string GoodsNumber { get; set; }
        public string ProduceDate { get; set; }
        public string ValidDate { get; set; }

        /// <summary>
        /// ProcedureType is read together with the ProcedureMaterial list below, which holds the
        /// quota entries for this product.
        /// </summary>
        public int ProcedureType { get; set; }
        /// <summary>
        /// 产品工序定额
        /// </summary>
        public IList<ProcedureMaterialEntity> ProcedureMaterial { get; set; }
        /// <summary>
        /// 是否是产品
        /// </summary>
        public bool IsProduct { get; set; } = true;
    }
}
