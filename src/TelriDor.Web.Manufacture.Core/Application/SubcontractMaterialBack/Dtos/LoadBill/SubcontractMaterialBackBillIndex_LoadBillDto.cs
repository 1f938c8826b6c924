/*
 * Carries a subcontract material-back bill as it is loaded: header fields, the product rows in
 * Products and the material rows in Details. It also implements INewBillResponse and
 * IBillIndexAgreeOn explicitly. Their bill code, date, type, number ID and audit fields all read
 * and write the members inherited from BillBase_IndexModel. A value set through either interface
 * is therefore seen through the other and through the base class. The type holds data only;
 * filling it and consuming it happen elsewhere.
 */
using System;
using System.Collections.Generic;
using TelriDor.Web.Models;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models.Bill;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractMaterialBack.Dtos.LoadBill
{
    /// <summary>
    /// Header of a loaded bill; the row collections hang off Products and Details.
    /// </summary>
    public class SubcontractMaterialBackBillIndex_LoadBillDto : BillBase_IndexModel, INewBillResponse, IBillUserDefineIndexAgreeOn, IBillIndexAgreeOn
    {
        public int GridType { get; set; }

        /// <summary>
        /// Defaults to -999 instead of 0, so a zero written by a loader can be told apart from a
        /// value never assigned.
        /// </summary>
        public int ImportType { get; set; } = -999;  
        
        /// <summary>
        /// 分支机构
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// Display text for SID; nothing in this class keeps the id and the name in step.
        /// </summary>
        public string SFullName { get; set; }
        
        /// <summary>
        /// 部门
        /// </summary>
        public int DID { get; set; }
        /// <summary>
        /// Display text for DID, filled independently of the id.
        /// </summary>
        public string DFullName { get; set; }
        
        /// <summary>
        /// 其它收发类型
        /// </summary>
        public int OtherInOutType { get; set; }
        /// <summary>
        /// Display text for OtherInOutType, set separately from the numeric type.
        /// </summary>
        public string OtherTypeFullName { get; set; }
        
       
        /// <summary>
        /// 金额合计
        /// </summary>
        public decimal TotalQty { get; set; }
        
        /// <summary>
        /// 审批级次
        /// </summary>
        public int IfAudit { get; set; }
        
        /// <summary>
        /// 附件
        /// </summary>
        public int WithFile { get; set; }
        
        /// <summary>
        /// 审核日期
        /// </summary>
        public DateTime? CheckTime { get; set; }
        
        /// <summary>
        /// 记账日期
        /// </summary>
        public DateTime? Posttime { get; set; }
        
        /// <summary>
        /// 记账人
        /// </summary>
        public int Poster { get; set; }
        
        /// <summary>
        /// 委外类型
        /// </summary>
        public int SubcontractType { get; set; }

        /// 草稿
        public bool Draft { get; set; }
        
        /// <summary>
        /// 部门
        /// </summary>
        public int KInID { get; set; }
        /// <summary>
        /// Display text for KInID, which carries the same summary as DID; both pairs are
        /// independent.
        /// </summary>
        public string KInFullName { get; set; }
        
        /// <summary>
        /// 经手人
        /// </summary>
        public int EID { get; set; }
        /// <summary>
        /// Display text for EID.
        /// </summary>
        public string EFullName { get; set; }
        
        /// <summary>
        /// 核算金额合计
        /// </summary>
        public decimal TotalMoney { get; set; }
        
        /// <summary>
        /// 核算金额小计
        /// </summary>
        public decimal NTotalMoney { get; set; }
        
        /// <summary>
        /// 会计期间
        /// </summary>
        public int Period { get; set; }
        
        /// <summary>
        /// 红字否
        /// </summary>
        public int RedWord { get; set; }
        
        /// <summary>
        /// 委外加工单位
        /// </summary>
        public int DealBID { get; set; }
        /// <summary>
        /// Display text for DealBID; BID below is a separate id with no name pair.
        /// </summary>
        public string DealBName { get; set; }
        
        public int BID { get; set; }
        
        /// <summary>
        /// 取原材料
        /// </summary>
        public int IfGetLastMatr { get; set; }
        /// <summary>
        /// No initializer, so this stays null until a loader assigns it; consumers must handle null
        /// as well as an empty list.
        /// </summary>
        public List<SubcontractMaterialBackBill_Product_LoadBillDto> Products { get; set; }
        /// <summary>
        /// Material rows, null until assigned, like Products.
        /// </summary>
        public List<SubcontractMaterialBackBill_Material_LoadBillDto> Details { get; set; }

        #region INewBillResponse
        /// <summary>
        /// Explicit implementation: visible only through an INewBillResponse reference, and stores
        /// into the inherited BillCode.
        /// </summary>
        string INewBillResponse.BillCode
        {
            get { return base.BillCode; }
            set { base.BillCode = value; }
        }
        string INewBillResponse.BillDate
        {
            get { return base.BillDate; }
            set { base.BillDate = value; }
        }
        /// <summary>
        /// Forwards to the base BillType, so the response and index views cannot hold different
        /// bill types.
        /// </summary>
        BillType INewBillResponse.BillType
        {
            get { return base.BillType; }
            set { base.BillType = value; }
        }
        long INewBillResponse.BillNumberID
        {
            get { return base.BillNumberID; }
            set { base.BillNumberID = value; }
        }
        #endregion

        #region IBillIndexAgreeOn
        /// <summary>
        /// Same forwarding as the INewBillResponse region; both interfaces share one inherited
        /// backing value per member.
        /// </summary>
        string IBillIndexAgreeOn.BillCode
        {
            get { return base.BillCode; }
            set { base.BillCode = value; }
        }
        string IBillIndexAgreeOn.BillDate
        {
            get { return base.BillDate; }
            set { base.BillDate = value; }
        }
        BillType IBillIndexAgreeOn.BillType
        {
            get { return base.BillType; }
            set { base.BillType = value; }
        }
        long IBillIndexAgreeOn.BillNumberID
        {
            get { return base.BillNumberID; }
            set { base.BillNumberID = value; }
        }
        /// <summary>
        /// Maker, MakerName, Reviser, ReviserName and CreateDate come only from the base model, so
        /// these forwards expose them under this interface.
        /// </summary>
        int IBillIndexAgreeOn.Maker
        {
            get { return base.Maker; }
            set { base.Maker = value; }
        }
        string IBillIndexAgreeOn.MakerName
        {
            get { return base.MakerName; }
            set { base.MakerName = value; }
        }
        int IBillIndexAgreeOn.Reviser
        {
            get { return base.Reviser; }
            set { base.Reviser = value; }
        }
        string IBillIndexAgreeOn.ReviserName
        {
            get { return base.ReviserName; }
            set { base.ReviserName = value; }
        }  
        DateTime IBillIndexAgreeOn.CreateDate
        {
            get { return base.CreateDate; }
            set { base.CreateDate = value; }
        }
        #endregion
    }
}
