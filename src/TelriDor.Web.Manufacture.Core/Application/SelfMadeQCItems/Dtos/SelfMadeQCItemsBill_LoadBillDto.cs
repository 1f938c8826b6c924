/*
 * Holds a self-made QC items bill as loaded for display. Header fields come from
 * BillBase_IndexModel, and the class adds supplier, handler, warehouse and department, quantity
 * totals, audit state and source-bill links, plus a Details list of row models. It also implements
 * INewBillResponse and IBillIndexAgreeOn explicitly, and each explicit member only forwards to the
 * matching base-class property. Reading or writing through either interface therefore reaches the
 * same stored value. LoadBill in the app service fills an instance from a stored procedure row and
 * then sets PID and Details itself.
 */
using System;
using System.Collections.Generic; 
using TelriDor;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeQCItems.Dtos
{
    /// <summary>
    /// Both interfaces are implemented explicitly, so their members are reachable only through a
    /// cast to the interface; the public surface keeps the base-class properties.
    /// </summary>
    public class SelfMadeQCItemsBill_LoadBillDto : BillBase_IndexModel, INewBillResponse, IBillIndexAgreeOn
    {

        /// <summary>
        /// Forwards to base.BillCode, so a caller holding the object as INewBillResponse reads and
        /// writes the same code as the index model.
        /// </summary>
        string INewBillResponse.BillCode { get => base.BillCode; set => base.BillCode = value; }
        /// <summary>
        /// BillDate stays a string here because it forwards to the base string property.
        /// </summary>
        string INewBillResponse.BillDate { get => base.BillDate; set => base.BillDate = value; }

        /// <summary>
        /// Qualified as Models.BillType to name the enum used by the base property; the value is
        /// forwarded, not converted.
        /// </summary>
        Models.BillType INewBillResponse.BillType { get => base.BillType; set => base.BillType = value; }

        /// <summary>
        /// BillNumberID is a long, matching the base property it forwards to.
        /// </summary>
        long INewBillResponse.BillNumberID { get => base.BillNumberID; set => base.BillNumberID = value; }

        /// <summary>
        /// Sets nothing. Details stays null until assigned, so code using a fresh instance must
        /// check it. ImportType starts at -999 through its initializer.
        /// </summary>
        public SelfMadeQCItemsBill_LoadBillDto() { }
     

        /// <summary>
        /// 明细
        /// </summary>
        public List<SelfMadeQCItemsBillDetail_LoadBillDto> Details { get; set; }

        /// <summary>
        /// 自制品ID
        /// </summary>
        public int PID { get; set; }

        /// <summary>
        /// 供应商ID
        /// </summary>
        public int SID { get; set; }

        /// <summary> 
        /// 供应商名称
        /// </summary> 
        public string SFullName { get; set; }

        /// <summary>
        /// 经手人ID
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// 经手人名称
        /// </summary>
        public string EFullName { get; set; }

        /// <summary>
        /// 仓库ID
        /// </summary> 
        public int WID { get; set; }

        /// <summary>
        /// 仓库名称
        /// </summary>
        public string WFullName { get; set; }

        /// <summary>
        /// 部门ID
        /// </summary>
        public int DID { get; set; }

        /// <summary>
        /// 部门名称
        /// </summary>
        public string DFullName { get; set; }
         
        /// <summary>
        /// 总数量
        /// </summary>
        public decimal TotalQty { get; set; }
        
        /// <summary>
        /// 合格数量
        /// </summary>
        public decimal QualifiedQty { get; set; }

        /// <summary>
        /// 合格量
        /// </summary>
        public decimal QualifiedFloatQty { get; set; }
        
        /// <summary>
        /// 不合格数量
        /// </summary>
        public decimal FailQty { get; set; }

        /// <summary>
        /// 不合格量
        /// </summary>
        public decimal FailFloatQty { get; set; }
         
        /// <summary>
        /// 是否审核
        /// </summary>
        public int IfAudit { get; set; }

        /// <summary>
        /// 审核时间
        /// </summary>
        public DateTime? AuditTime { get; set; }

        /// <summary>
        /// 附件ID列表
        /// </summary>
        public string FileIDList { get; set; }

        /// <summary>
        /// 草稿
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 检验员
        /// </summary>
        public int Auditor { get; set; }
         
        /// <summary>
        /// 质检单检验序号
        /// </summary>
        public int CheckIndex { get; set; }

        /// <summary>
        /// 是否被引用
        /// </summary>
        public bool IsBillRefer { get; set; }

        /// <summary>
        /// 是否送检完毕
        /// </summary>
        public bool IsQCDone { get; set; }
        
        /// <summary>
        /// 明细表获取方式
        /// </summary>
        public int GridType { get; set; }

        /// <summary>
        /// 来源单据BillNumberID
        /// </summary>
        public long FromBillNumberID { get; set; }

        /// <summary>
        /// 来源单据类型
        /// </summary>
        public int FromBillType { get; set; }

        /// <summary>
        /// 来源单据ID
        /// </summary>
        public long FromBillID { get; set; }
        
        /// <summary>
        /// 加载附建判断标志
        /// </summary>
        public int WithFile { get; set; }
                
        /// <summary>
        /// 导入类型
        /// </summary>
        public int ImportType { get; set; } = -999;

       /// <summary>
       /// These members forward to the same base properties as the INewBillResponse members above,
       /// so both interfaces share one BillCode, BillDate, BillType and BillNumberID.
       /// </summary>
       string IBillIndexAgreeOn.BillCode { get => base.BillCode; set => base.BillCode = value; }
       string IBillIndexAgreeOn.BillDate { get => base.BillDate; set => base.BillDate = value; }

       Models.BillType IBillIndexAgreeOn.BillType { get => base.BillType; set => base.BillType = value; }

       long IBillIndexAgreeOn.BillNumberID { get => base.BillNumberID; set => base.BillNumberID = value; }

       /// <summary>
       /// Maker, MakerName, Reviser and ReviserName have no storage of their own; setting them
       /// through the interface changes the base values.
       /// </summary>
       int IBillIndexAgreeOn.Maker { get => base.Maker; set => base.Maker = value; }

       string IBillIndexAgreeOn.MakerName { get => base.MakerName; set => base.MakerName = value; }

       int IBillIndexAgreeOn.Reviser { get => base.Reviser; set => base.Reviser = value; }

       string IBillIndexAgreeOn.ReviserName { get => base.ReviserName; set => base.ReviserName = value; }

       /// <summary>
       /// CreateDate is a non-nullable DateTime, forwarded to the base property as is.
       /// </summary>
       DateTime IBillIndexAgreeOn.CreateDate { get => base.CreateDate; set => base.CreateDate = value; }
    }
}
