/*
 * Carries the header of an in-house production plan bill out to the page, with its product rows
 * held in Details as SelfMadePlanBill_LoadBillDto items. Each property pairs a bill field key with
 * a control name, control action and display label, and several properties share one control name
 * with different actions. For example, PID, FullName and UserCode all use "LPtype", so one product
 * control supplies the ID, the full name and the code. The user-defined slots hold strings up to
 * Ud15, nullable decimals for Ud16 to Ud25, and nullable ints for Ud26 to Ud31, each paired with a
 * read-only BillDIYFullname slot under the same control name. The BillDisplay slots are strings.
 * The constructor gives a new bill its starting values, and the loader replaces them when an
 * existing bill is read.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.Billings;
using System;
using System.Collections.Generic;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Attributes;
using System.ComponentModel.DataAnnotations;
using DisplayAttribute = TelriDor.Web.Models.Attributes.DisplayAttribute;


namespace TelriDor.Web.Manufacture.Core.Application.SelfMadePlan
{
    /// <summary>
    /// Header data sent to the page when a production plan bill is loaded. The serialized keys are
    /// lower-case, and the details go in Details.
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    [Serializable]
    public class SelfMadePlanOrderIndex_LoadBillDto : INewBillResponse, IBillUserDefineIndexAgreeOn
    {
        #region 属性

        /// <summary>
        /// 单号
        /// </summary>
        [Display(Name = "单号")]
        public string BillCode { get; set; }

        /// <summary>
        /// 单据日期
        /// </summary>
        [Display(Name = "单据日期")]
        public string BillDate { get; set; }

        /// <summary>
        /// 是否有附件0:无1:有
        /// </summary>
        [Display(Name = "是否有附件0:无1:有")]
        public int WithFile { get; set; }

        /// <summary>
        /// The product rows of the plan.
        /// </summary>
        public List<SelfMadePlanBill_LoadBillDto> Details { get; set; }

        /// <summary>
        /// 机构ID
        /// </summary>
        [Display(Name = "机构", ShowSiblings = true), BillField(FieldKey.Sid)]
        [FieldNumber, ControlName("SStype"), ControlAction("stype"), ControlDesc("机构ID")]
        public int SID { get; set; }

        /// <summary>
        /// SFullName 机构全称
        /// </summary>		
        [Display(Name = "机构全称", ShowSiblings = true)]
        [ReadOnly, BillField(FieldKey.Sidfullname)]
        [FieldString, ControlName("SStype"), ControlAction("stypeFullName"), ControlDesc("SFullName 机构全称")]
        public string SFullName { get; set; }

        /// <summary>
        /// BID 主计量单位ID
        /// </summary>		
        [Display(Name = "主计量单位", ShowSiblings = true), BillField(FieldKey.Bid)]
        [FieldNumber, ControlName("SItem"), ControlAction("item"), ControlDesc("BID 主计量单位ID")]
        public int BID { get; set; }

        /// <summary>
        /// BFullName 主计量单位全称
        /// </summary>		
        [Display(Name = "主计量单位全称", ShowSiblings = true)]
        [ReadOnly, BillField(FieldKey.Bidfullname)]
        [FieldString, ControlName("SItem"), ControlAction("itemFullName"), ControlDesc("BFullName 主计量单位全称")]
        public string BFullName { get; set; }

        /// <summary>
        /// PID 产成品ID
        /// </summary>		
        [Display(Name = "产成品凭证", ShowSiblings = true), BillField(FieldKey.Pid)]
        [FieldNumber, ControlName("LPtype"), ControlAction("ptype"), ControlDesc("PID 产成品ID")]
        public int PID { get; set; }

        /// <summary>
        /// FullName 全称
        /// </summary>		
        [Display(Name = "产成品名称", ShowSiblings = true)]
        [ReadOnly, BillField(FieldKey.Pidfullname)]
        [FieldString, ControlName("LPtype"), ControlAction("ptypeFullName"), ControlDesc("FullName 全称")]
        public string FullName { get; set; }

        /// <summary>
        /// UserCode 商品代码
        /// </summary>		
        [Display(Name = "产成品凭证", ShowSiblings = true)]
        [ReadOnly, BillField(FieldKey.Pidusercode)]
        [FieldString, ControlName("LPtype"), ControlAction("ptypeUsercode"), ControlDesc("UserCode 商品代码")]
        public string UserCode { get; set; }

        /// <summary>
        /// UPPID 产品系列ID  
        /// </summary>		
        [Display(Name = "产品系列", ShowSiblings = true), BillField(FieldKey.Uppid)]
        [FieldNumber, ControlName("LUppid"), ControlAction("upptype"), ControlDesc("UPPID 产品系列ID  ")]
        public int UPPID { get; set; }

        /// <summary>
        /// UPPFullName 产品系列全称  
        /// </summary>		
        [Display(Name = "产品系列全称", ShowSiblings = true)]
        [ReadOnly, BillField(FieldKey.Uppidfullname)]
        [FieldString, ControlName("LUppid"), ControlAction("upptypeFullName"), ControlDesc("UPPFullName 产品系列全称  ")]
        public string UPPFullName { get; set; }

        /// <summary>
        /// UPPUserCode 产品系列代码  
        /// </summary>		
        [Display(Name = "产品系列代码", ShowSiblings = true)]
        [ReadOnly, BillField(FieldKey.Uppidusercode)]
        [FieldString, ControlName("LUppid"), ControlAction("upptypeUsercode"), ControlDesc("UPPUserCode 产品系列代码  ")]
        public string UPPUserCode { get; set; }

        /// <summary>
        /// UID 计量单位ID
        /// </summary>		
        [Display(Name = "计量单位", ShowSiblings = true), BillField(FieldKey.Uid)]
        [FieldNumber, ControlName("LUnit"), ControlAction("unit"), ControlDesc("UID 计量单位ID")]
        public int UID { get; set; }

        /// <summary>
        /// UnitName 计量单位名称
        /// </summary>		
        [Display(Name = "计量单位", ShowSiblings = true)]
        [ReadOnly, BillField(FieldKey.Uidusercode)]
        [FieldString, ControlName("LUnit"), ControlAction("unit"), ControlDesc("UnitName 计量单位名称")]
        public string UnitName { get; set; }

        /// <summary>
        /// ItemName 计量单位名称
        /// </summary>		
        [Display(Name = "计量名称", ShowSiblings = true)]
        [ReadOnly, BillField(FieldKey.Uidfullname)]
        [FieldString, ControlName("LUnit"), ControlAction("unitFullNameName"), ControlDesc("ItemName 计量单位名称")]
        public string ItemName { get; set; }

        /// <summary>
        /// Qty 数量
        /// </summary>		
        [Display(Name = "产成品数量", ShowSiblings = true), BillField(FieldKey.Qty), CommaSeparated]
        [FieldDecimal, ControlName("Qty"), ControlAction("Qty"), ControlDesc("Qty 数量")]
        public decimal Qty { get; set; }

        /// <summary>
        /// MQty 数量
        /// </summary>		
        [Display(Name = "预计产出数量", ShowSiblings = true), BillField(FieldKey.Mqty), CommaSeparated]
        [FieldDecimal, ControlName("MQty"), ControlAction("MQty"), ControlDesc("MQty 数量")]
        public decimal MQty { get; set; }

        /// <summary>
        /// WID 车间ID
        /// </summary>
        [Display(Name = "生产车间", ShowSiblings = true), BillField(FieldKey.Wid)]
        [Required(ErrorMessage = "请先设置车间，再提交请求！")]
        [FieldNumber, ControlName("LWtype"), ControlAction("wtype"), ControlDesc("WID 车间ID")]
        public int WID { get; set; }

        /// <summary>
        /// WFullName 车间全称
        /// </summary>		
        [Display(Name = "生产车间", ShowSiblings = true)]
        [ReadOnly, BillField(FieldKey.Widfullname)]
        [FieldString, ControlName("LWtype"), ControlAction("wtypeFullName"), ControlDesc("WFullName 车间全称")]
        public string WFullName { get; set; }

        /// <summary>
        /// 产成品经办人/计划员
        /// </summary>
        [Display(Name = "经办人", ShowSiblings = true), BillField(FieldKey.Eid)]
        [FieldNumber, ControlName("LEtype"), ControlAction("Etype"), ControlDesc("EID 产成品经办人/计划员")]
        public int EID { get; set; }

        /// <summary>
        /// 经办人全称
        /// </summary>		
        [Display(Name = "EFullName", ShowSiblings = true)]
        [ReadOnly, BillField(FieldKey.Eidfullname)]
        [FieldString, ControlName("LEtype"), ControlAction("EtypeFullName"), ControlDesc("EFullName 经办人全称")]
        public string EFullName { get; set; }

        /// <summary>
        /// 摘要
        /// </summary>
        [Display(Name = "摘要", ShowSiblings = true), BillField(FieldKey.Explain)]
        [FieldString, ControlName("TExplain"), ControlAction("Explain"), ControlDesc("Explain 摘要")]
        public string Explain { get; set; }

        /// <summary>
        /// 留言
        /// </summary>
        [Display(Name = "留言", ShowSiblings = true), BillField(FieldKey.Comment)]
        [FieldString, ControlName("TComment"), ControlAction("Comment"), ControlDesc("Comment 留言")]
        public string Comment { get; set; }

        /// <summary>
        /// ImportType 导入转入类型
        /// </summary>
        [Display(Name = "导入转入类型", ShowSiblings = true), BillField(FieldKey.Importtype)]
        [FieldNumber, ControlName("ImportType"), ControlAction("ImportType"), ControlDesc("ImportType 导入转入类型")]
        public int ImportType { get; set; }

        /// <summary>
        /// 制单人
        /// </summary>
        [Display(Name = "制单人", ShowSiblings = true), BillField(FieldKey.Makerid)]
        [ReadOnly, FieldNumber, ControlName("LMaker"), ControlAction("Maker"), ControlDesc("制单人")]
        public int Maker { get; set; }

        /// <summary>
        /// 制单人
        /// </summary>
        [Display(Name = "制单人", ShowSiblings = true)]
        [ReadOnly, BillField(FieldKey.Maker)]
        [FieldString, ControlName("LMaker"), ControlAction("MakerFullName"), ControlDesc("制单人")]
        public string MakerName { get; set; }

        /// <summary>
        /// 修订人
        /// </summary>
        [Display(Name = "修订人", ShowSiblings = true), BillField(FieldKey.Reviser)]
        [FieldNumber, ControlName("LReviser"), ControlAction("Reviser"), ControlDesc("修订人")]
        public int Reviser { get; set; }

        /// <summary>
        /// DID 部门ID
        /// </summary>		
        [Display(Name = "部门", ShowSiblings = true), BillField(FieldKey.Did)]
        [FieldNumber, ControlName("LDtype"), ControlAction("Dtype"), ControlDesc("DID 部门ID")]
        public int DID { get; set; }

        /// <summary>
        /// DFullName 部门全称
        /// </summary>
        [Display(Name = "部门全称", ShowSiblings = true)]
        [ReadOnly, BillField(FieldKey.Didfullname)]
        [FieldString, ControlName("LDtype"), ControlAction("DtypeFullName"), ControlDesc("DFullName 部门全称")]
        public string DFullName { get; set; }

        /// <summary>
        /// TotalQty 数量合计
        /// </summary>		
        [Display(Name = "TotalQty", ShowSiblings = true), BillField(FieldKey.Totalqty)]
        [FieldDecimal, ControlName("TotalQty"), ControlAction("TotalQty"), ControlDesc("TotalQty 数量合计")]
        public decimal TotalQty { get; set; }

        /// <summary>
        /// 是否已审核
        /// </summary>		
        [Display(Name = "是否已审核", ShowSiblings = true), BillField(FieldKey.Ifaudit)]
        [FieldBoolean, ControlName("IfAudit"), ControlAction("IfAudit"), ControlDesc("IfAudit 是否已审核")]
        public bool IfAudit { get; set; }

        /// <summary>
        /// ISDone 是否已完成
        /// </summary>		
        [Display(Name = "ISDone", ShowSiblings = true)]
        [ReadOnly, BillField(FieldKey.Isdone)]
        [FieldBoolean, ControlName("ISDone"), ControlAction("ISDone"), ControlDesc("ISDone 是否已完成")]
        public bool ISDone { get; set; }

        /// <summary>
        /// ISStop 是否已终止
        /// </summary>		
        [Display(Name = "ISStop", ShowSiblings = true)]
        [ReadOnly, BillField(FieldKey.Isstop)]
        [FieldBoolean, ControlName("ISStop"), ControlAction("ISStop"), ControlDesc("ISStop 是否已终止")]
        public bool ISStop { get; set; }

        /// <summary>
        /// IsBillRefer 主单据是否已被引用
        /// </summary>		
        [Display(Name = "IsBillRefer", ShowSiblings = true)]
        [ReadOnly, BillField(FieldKey.Isbillrefer)]
        [FieldBoolean, ControlName("IsBillRefer"), ControlAction("IsBillRefer"), ControlDesc("IsBillRefer 主单据是否已被引用")]
        public bool IsBillRefer { get; set; }

        /// <summary>
        /// IsMRPRefer 单据是否已参与MRP运算
        /// </summary>		
        [Display(Name = "IsMRPRefer", ShowSiblings = true)]
        [ReadOnly, BillField(FieldKey.Ismrprefer)]
        [FieldBoolean, ControlName("IsMRPRefer"), ControlAction("IsMRPRefer"), ControlDesc("IsMRPRefer 单据是否已参与MRP运算")]
        public bool IsMRPRefer { get; set; }

        /// <summary>
        /// LastUpdateTime 最近更新时间
        /// </summary>		
        [Display(Name = "LastUpdateTime", ShowSiblings = true)]
        [ReadOnly, BillField(FieldKey.Lastupdatetime)]
        [FieldDateTime, ControlName("LastUpdateTime"), ControlAction("LastUpdateTime"), ControlDesc("LastUpdateTime 最近更新时间")]
        public DateTime? LastUpdateTime { get; set; }

        /// <summary>
        /// AuditTime 审核时间
        /// </summary>		
        [Display(Name = "AuditTime", ShowSiblings = true)]
        [ReadOnly, BillField(FieldKey.Audittime)]
        [FieldDateTime, ControlName("AuditTime"), ControlAction("AuditTime"), ControlDesc("AuditTime 审核时间")]
        public DateTime? AuditTime { get; set; }

        /// <summary>
        /// Auditor 审核人ID
        /// </summary>		
        [Display(Name = "审核人", ShowSiblings = true), BillField(FieldKey.Auditor)]
        [FieldNumber, ControlName("LAuditor"), ControlAction("Auditor"), ControlDesc("Auditor 审核人ID")]
        public int Auditor { get; set; }

        /// <summary>
        /// AuditorName
        /// </summary>		
        [Display(Name = "审核人", ShowSiblings = true), BillField(FieldKey.Auditorname)]
        [ReadOnly, FieldString, ControlName("LAuditor"), ControlAction("AuditorFullName"), ControlDesc("AuditorName")]
        public string AuditorName { get; set; }

        /// <summary>
        /// GridType 表格类型
        /// </summary>		
        [Display(Name = "表格类型", ShowSiblings = true), BillField(FieldKey.Gridtype)]
        [FieldNumber, ControlName("GridType"), ControlAction("GridType"), ControlDesc("GridType 表格类型")]
        public int GridType { get; set; }

        /// <summary>
        /// BillType 单据类型
        /// </summary>		
        [Display(Name = "单据类型", ShowSiblings = true)]
        [ReadOnly, NumberField, ControlName("BillType"), ControlAction("BillType"), ControlDesc("BillType 单据类型")]
        public BillType BillType { get; set; }

        /// <summary>
        /// BillNumberID 单据内码
        /// </summary>		
        [Display(Name = "单据内码", ShowSiblings = true)]
        [ReadOnly, NumberField, ControlName("BillNumberID"), ControlAction("BillNumberID"), ControlDesc("BillNumberID 单据内码")]
        public long BillNumberID { get; set; }

        /// <summary>
        /// ReviserName 修订人全称
        /// </summary>
        [Display(Name = "修订人", ShowSiblings = true), BillField(FieldKey.Reviserfullname)]
        [ReadOnly, FieldString, ControlName("ReviserName"), ControlAction("ReviserName"), ControlDesc("ReviserName 修订人全称")]
        public string ReviserName { get; set; }

        /// <summary>
        /// BillDIY_Ud1
        /// </summary>
        [Display(Name = "摘要", ShowSiblings = true), BillField(FieldKey.Billdiyud1)]
        [FieldString, ControlName("BillDIY_Ud1"), ControlAction("BillDIY_Ud1"), ControlDesc("BillDIY_Ud1")]
        public string BillDIY_Ud1 { get; set; }

        /// <summary>
        /// BillDIY_Ud2
        /// </summary>		
        [Display(Name = "摘要", ShowSiblings = true), BillField(FieldKey.Billdiyud2)]
        [FieldString, ControlName("BillDIY_Ud2"), ControlAction("BillDIY_Ud2"), ControlDesc("BillDIY_Ud2")]
        public string BillDIY_Ud2 { get; set; }

        /// <summary>
        /// BillDIY_Ud3
        /// </summary>		
        [Display(Name = "摘要", ShowSiblings = true), BillField(FieldKey.Billdiyud3)]
        [FieldString, ControlName("BillDIY_Ud3"), ControlAction("BillDIY_Ud3"), ControlDesc("BillDIY_Ud3")]
        public string BillDIY_Ud3 { get; set; }

        /// <summary>
        /// BillDIY_Ud4
        /// </summary>		
        [Display(Name = "摘要", ShowSiblings = true), BillField(FieldKey.Billdiyud4)]
        [FieldString, ControlName("BillDIY_Ud4"), ControlAction("BillDIY_Ud4"), ControlDesc("BillDIY_Ud4")]
        public string BillDIY_Ud4 { get; set; }

        /// <summary>
        /// BillDIY_Ud5
        /// </summary>		
        [Display(Name = "摘要", ShowSiblings = true), BillField(FieldKey.Billdiyud5)]
        [FieldString, ControlName("BillDIY_Ud5"), ControlAction("BillDIY_Ud5"), ControlDesc("BillDIY_Ud5")]
        public string BillDIY_Ud5 { get; set; }

        /// <summary>
        /// BillDIY_Ud6
        /// </summary>		
        [Display(Name = "部门", ShowSiblings = true), BillField(FieldKey.Billdiyud6)]
        [FieldString, ControlName("BillDIY_Ud6"), ControlAction("BillDIY_Ud6"), ControlDesc("BillDIY_Ud6")]
        public string BillDIY_Ud6 { get; set; }

        /// <summary>
        /// BillDIY_Ud7
        /// </summary>		
        [Display(Name = "摘要", ShowSiblings = true), BillField(FieldKey.Billdiyud7)]
        [FieldString, ControlName("BillDIY_Ud7"), ControlAction("BillDIY_Ud7"), ControlDesc("BillDIY_Ud7")]
        public string BillDIY_Ud7 { get; set; }

        /// <summary>
        /// BillDIY_Ud8
        /// </summary>		
        [Display(Name = "摘要", ShowSiblings = true), BillField(FieldKey.Billdiyud8)]
        [FieldString, ControlName("BillDIY_Ud8"), ControlAction("BillDIY_Ud8"), ControlDesc("BillDIY_Ud8")]
        public string BillDIY_Ud8 { get; set; }

        /// <summary>
        /// BillDIY_Ud9
        /// </summary>		
        [Display(Name = "摘要", ShowSiblings = true), BillField(FieldKey.Billdiyud9)]
        [FieldString, ControlName("BillDIY_Ud9"), ControlAction("BillDIY_Ud9"), ControlDesc("BillDIY_Ud9")]
        public string BillDIY_Ud9 { get; set; }

        /// <summary>
        /// BillDIY_Ud10
        /// </summary>		
        [Display(Name = "经办", ShowSiblings = true), BillField(FieldKey.Billdiyud10)]
        [FieldString, ControlName("BillDIY_Ud10"), ControlAction("BillDIY_Ud10"), ControlDesc("BillDIY_Ud10")]
        public string BillDIY_Ud10 { get; set; }

        /// <summary>
        /// BillDIY_Ud11
        /// </summary>		
        [Display(Name = "BillDIY_Ud11", ShowSiblings = true), BillField(FieldKey.Billdiyud11)]
        [FieldString, ControlName("BillDIY_Ud11"), ControlAction("BillDIY_Ud11"), ControlDesc("BillDIY_Ud11")]
        public string BillDIY_Ud11 { get; set; }

        /// <summary>
        /// BillDIY_Ud12
        /// </summary>		
        [Display(Name = "BillDIY_Ud12", ShowSiblings = true), BillField(FieldKey.Billdiyud12)]
        [FieldString, ControlName("BillDIY_Ud12"), ControlAction("BillDIY_Ud12"), ControlDesc("BillDIY_Ud12")]
        public string BillDIY_Ud12 { get; set; }

        /// <summary>
        /// BillDIY_Ud13
        /// </summary>		
        [Display(Name = "BillDIY_Ud13", ShowSiblings = true), BillField(FieldKey.Billdiyud13)]
        [FieldString, ControlName("BillDIY_Ud13"), ControlAction("BillDIY_Ud13"), ControlDesc("BillDIY_Ud13")]
        public string BillDIY_Ud13 { get; set; }

        /// <summary>
        /// BillDIY_Ud14
        /// </summary>		
        [Display(Name = "BillDIY_Ud14", ShowSiblings = true), BillField(FieldKey.Billdiyud14)]
        [FieldString, ControlName("BillDIY_Ud14"), ControlAction("BillDIY_Ud14"), ControlDesc("BillDIY_Ud14")]
        public string BillDIY_Ud14 { get; set; }

        /// <summary>
        /// BillDIY_Ud15
        /// </summary>		
        [Display(Name = "BillDIY_Ud15", ShowSiblings = true), BillField(FieldKey.Billdiyud15)]
        [FieldString, ControlName("BillDIY_Ud15"), ControlAction("BillDIY_Ud15"), ControlDesc("BillDIY_Ud15")]
        public string BillDIY_Ud15 { get; set; }

        /// <summary>
        /// BillDIY_Ud16
        /// </summary>		
        [Display(Name = "BillDIY_Ud16", ShowSiblings = true), BillField(FieldKey.Billdiyud16)]
        [FieldDecimal, ControlName("BillDIY_Ud16"), ControlAction("BillDIY_Ud16"), ControlDesc("BillDIY_Ud16")]
        public decimal? BillDIY_Ud16 { get; set; }

        /// <summary>
        /// BillDIY_Ud17
        /// </summary>		
        [Display(Name = "BillDIY_Ud17", ShowSiblings = true), BillField(FieldKey.Billdiyud17)]
        [FieldDecimal, ControlName("BillDIY_Ud17"), ControlAction("BillDIY_Ud17"), ControlDesc("BillDIY_Ud17")]
        public decimal? BillDIY_Ud17 { get; set; }

        /// <summary>
        /// BillDIY_Ud18
        /// </summary>		
        [Display(Name = "BillDIY_Ud18", ShowSiblings = true), BillField(FieldKey.Billdiyud18)]
        [FieldDecimal, ControlName("BillDIY_Ud18"), ControlAction("BillDIY_Ud18"), ControlDesc("BillDIY_Ud18")]
        public decimal? BillDIY_Ud18 { get; set; }

        /// <summary>
        /// BillDIY_Ud19
        /// </summary>		
        [Display(Name = "BillDIY_Ud19", ShowSiblings = true), BillField(FieldKey.Billdiyud19)]
        [FieldDecimal, ControlName("BillDIY_Ud19"), ControlAction("BillDIY_Ud19"), ControlDesc("BillDIY_Ud19")]
        public decimal? BillDIY_Ud19 { get; set; }

        /// <summary>
        /// BillDIY_Ud20
        /// </summary>		
        [Display(Name = "BillDIY_Ud20", ShowSiblings = true), BillField(FieldKey.Billdiyud20)]
        [FieldDecimal, ControlName("BillDIY_Ud20"), ControlAction("BillDIY_Ud20"), ControlDesc("BillDIY_Ud20")]
        public decimal? BillDIY_Ud20 { get; set; }

        /// <summary>
        /// BillDIY_Ud21
        /// </summary>		
        [Display(Name = "BillDIY_Ud21", ShowSiblings = true), BillField(FieldKey.Billdiyud21)]
        [FieldDecimal, ControlName("BillDIY_Ud21"), ControlAction("BillDIY_Ud21"), ControlDesc("BillDIY_Ud21")]
        public decimal? BillDIY_Ud21 { get; set; }

        /// <summary>
        /// BillDIY_Ud22
        /// </summary>		
        [Display(Name = "BillDIY_Ud22", ShowSiblings = true), BillField(FieldKey.Billdiyud22)]
        [FieldDecimal, ControlName("BillDIY_Ud22"), ControlAction("BillDIY_Ud22"), ControlDesc("BillDIY_Ud22")]
        public decimal? BillDIY_Ud22 { get; set; }

        /// <summary>
        /// BillDIY_Ud23
        /// </summary>		
        [Display(Name = "BillDIY_Ud23", ShowSiblings = true), BillField(FieldKey.Billdiyud23)]
        [FieldDecimal, ControlName("BillDIY_Ud23"), ControlAction("BillDIY_Ud23"), ControlDesc("BillDIY_Ud23")]
        public decimal? BillDIY_Ud23 { get; set; }

        /// <summary>
        /// BillDIY_Ud24
        /// </summary>		
        [Display(Name = "BillDIY_Ud24", ShowSiblings = true), BillField(FieldKey.Billdiyud24)]
        [FieldDecimal, ControlName("BillDIY_Ud24"), ControlAction("BillDIY_Ud24"), ControlDesc("BillDIY_Ud24")]
        public decimal? BillDIY_Ud24 { get; set; }

        /// <summary>
        /// BillDIY_Ud25
        /// </summary>		
        [Display(Name = "BillDIY_Ud25", ShowSiblings = true), BillField(FieldKey.Billdiyud25)]
        [FieldDecimal, ControlName("BillDIY_Ud25"), ControlAction("BillDIY_Ud25"), ControlDesc("BillDIY_Ud25")]
        public decimal? BillDIY_Ud25 { get; set; }

        /// <summary>
        /// BillDIY_Ud26
        /// </summary>		
        [Display(Name = "其它字段", ShowSiblings = true), BillField(FieldKey.Billdiyud26)]
        [FieldNumber, ControlName("LBillDIY_Ud26"), ControlAction("BillDIY_Ud26"), ControlDesc("BillDIY_Ud26")]
        public int? BillDIY_Ud26 { get; set; }

        /// <summary>
        /// BillDIY_Ud27
        /// </summary>		
        [Display(Name = "其它字段", ShowSiblings = true), BillField(FieldKey.Billdiyud27)]

        [FieldNumber, ControlName("LBillDIY_Ud27"), ControlAction("BillDIY_Ud27"), ControlDesc("BillDIY_Ud27")]
        public int? BillDIY_Ud27 { get; set; }

        /// <summary>
        /// BillDIY_Ud28
        /// </summary>		
        [Display(Name = "其它字段", ShowSiblings = true), BillField(FieldKey.Billdiyud28)]
        [FieldNumber, ControlName("LBillDIY_Ud28"), ControlAction("BillDIY_Ud28"), ControlDesc("BillDIY_Ud28")]
        public int? BillDIY_Ud28 { get; set; }

        /// <summary>
        /// BillDIY_Ud29
        /// </summary>		
        [Display(Name = "其它字段", ShowSiblings = true), BillField(FieldKey.Billdiyud29)]
        [FieldNumber, ControlName("LBillDIY_Ud29"), ControlAction("BillDIY_Ud29"), ControlDesc("BillDIY_Ud29")]
        public int? BillDIY_Ud29 { get; set; }

        /// <summary>
        /// BillDIY_Ud30
        /// </summary>		
        [Display(Name = "其它字段", ShowSiblings = true), BillField(FieldKey.Billdiyud30)]
        [FieldNumber, ControlName("LBillDIY_Ud30"), ControlAction("BillDIY_Ud30"), ControlDesc("BillDIY_Ud30")]
        public int? BillDIY_Ud30 { get; set; }

        /// <summary>
        /// BillDIY_Ud31
        /// </summary>		
        [Display(Name = "其它字段", ShowSiblings = true), BillField(FieldKey.Billdiyud31)]
        [FieldNumber, ControlName("LBillDIY_Ud31"), ControlAction("BillDIY_Ud31"), ControlDesc("BillDIY_Ud31")]
        public int? BillDIY_Ud31 { get; set; }

        /// <summary>
        /// BillDIYFullname_Ud26
        /// </summary>		
        [Display(Name = "BillDIYFullname_Ud26", ShowSiblings = true), BillField(FieldKey.Billdiyud26Fullname)]
        [ReadOnly, FieldString, ControlName("LBillDIY_Ud26"), ControlAction("BillDIYFullname_Ud26"), ControlDesc("BillDIYFullname_Ud26")]
        public string BillDIYFullname_Ud26 { get; set; }

        /// <summary>
        /// BillDIYFullname_Ud27
        /// </summary>		
        [Display(Name = "BillDIYFullname_Ud27", ShowSiblings = true), BillField(FieldKey.Billdiyud27Fullname)]
        [ReadOnly, FieldString, ControlName("LBillDIY_Ud27"), ControlAction("BillDIYFullname_Ud27"), ControlDesc("BillDIYFullname_Ud27")]
        public string BillDIYFullname_Ud27 { get; set; }

        /// <summary>
        /// BillDIYFullname_Ud28
        /// </summary>	
        [Display(Name = "BillDIYFullname_Ud28", ShowSiblings = true), BillField(FieldKey.Billdiyud28Fullname)]
        [ReadOnly, FieldString, ControlName("LBillDIY_Ud28"), ControlAction("BillDIYFullname_Ud28"), ControlDesc("BillDIYFullname_Ud28")]
        public string BillDIYFullname_Ud28 { get; set; }

        /// <summary>
        /// BillDIYFullname_Ud29
        /// </summary>		
        [Display(Name = "BillDIYFullname_Ud29", ShowSiblings = true), BillField(FieldKey.Billdiyud29Fullname)]
        [ReadOnly, FieldString, ControlName("LBillDIY_Ud29"), ControlAction("BillDIYFullname_Ud29"), ControlDesc("BillDIYFullname_Ud29")]
        public string BillDIYFullname_Ud29 { get; set; }

        /// <summary>
        /// BillDIYFullname_Ud30
        /// </summary>		
        [Display(Name = "BillDIYFullname_Ud30", ShowSiblings = true), BillField(FieldKey.Billdiyud30Fullname)]
        [ReadOnly, FieldString, ControlName("LBillDIY_Ud30"), ControlAction("BillDIYFullname_Ud30"), ControlDesc("BillDIYFullname_Ud30")]
        public string BillDIYFullname_Ud30 { get; set; }

        /// <summary>
        /// BillDIYFullname_Ud31
        /// </summary>		
        [Display(Name = "BillDIYFullname_Ud31", ShowSiblings = true), BillField(FieldKey.Billdiyud31Fullname)]
        [ReadOnly, FieldString, ControlName("LBillDIY_Ud31"), ControlAction("BillDIYFullname_Ud31"), ControlDesc("BillDIYFullname_Ud31")]
        public string BillDIYFullname_Ud31 { get; set; }

        /// <summary>
        /// BillDIY_Ud32
        /// </summary>		
        [Display(Name = "摘要", ShowSiblings = true), BillField(FieldKey.Billdiyud32)]
        [FieldString, ControlName("BillDIY_Ud32"), ControlAction("BillDIY_Ud32"), ControlDesc("BillDIY_Ud32")]
        public string BillDIY_Ud32 { get; set; }

        /// <summary>
        /// BillDisplay_Ud33
        /// </summary>		
        [Display(Name = "摘要", ShowSiblings = true), BillField(FieldKey.Billdisplayud33)]
        [FieldString, ControlName("BillDisplay_Ud33"), ControlAction("BillDisplay_Ud33"), ControlDesc("BillDisplay_Ud33")]
        public string BillDisplay_Ud33 { get; set; }

        /// <summary>
        /// BillDisplay_Ud34
        /// </summary>		
        [Display(Name = "摘要", ShowSiblings = true), BillField(FieldKey.Billdisplayud34)]
        [FieldString, ControlName("BillDisplay_Ud34"), ControlAction("BillDisplay_Ud34"), ControlDesc("BillDisplay_Ud34")]
        public string BillDisplay_Ud34 { get; set; }

        /// <summary>
        /// BillDisplay_Ud35
        /// </summary>		
        [Display(Name = "BillDisplay_Ud35", ShowSiblings = true), BillField(FieldKey.Billdisplayud35)]
        [FieldString, ControlName("BillDisplay_Ud35"), ControlAction("BillDisplay_Ud35"), ControlDesc("BillDisplay_Ud35")]
        public string BillDisplay_Ud35 { get; set; }

        /// <summary>
        /// BillDisplay_Ud36
        /// </summary>		
        [Display(Name = "BillDisplay_Ud36", ShowSiblings = true), BillField(FieldKey.Billdisplayud36)]
        [FieldString, ControlName("BillDisplay_Ud36"), ControlAction("BillDisplay_Ud36"), ControlDesc("BillDisplay_Ud36")]
        public string BillDisplay_Ud36 { get; set; }

        /// <summary>
        /// BillDisplay_Ud37
        /// </summary>		
        [Display(Name = "BillDisplay_Ud37", ShowSiblings = true), BillField(FieldKey.Billdisplayud37)]
        [FieldString, ControlName("BillDisplay_Ud37"), ControlAction("BillDisplay_Ud37"), ControlDesc("BillDisplay_Ud37")]
        public string BillDisplay_Ud37 { get; set; }

        /// <summary>
        /// BillDisplay_Ud38
        /// </summary>		
        [Display(Name = "BillDisplay_Ud38", ShowSiblings = true), BillField(FieldKey.Billdisplayud38)]
        [FieldString, ControlName("BillDisplay_Ud38"), ControlAction("BillDisplay_Ud38"), ControlDesc("BillDisplay_Ud38")]
        public string BillDisplay_Ud38 { get; set; }

        /// <summary>
        /// BillDisplay_Ud39
        /// </summary>		
        [Display(Name = "BillDisplay_Ud39", ShowSiblings = true), BillField(FieldKey.Billdisplayud39)]
        [FieldString, ControlName("BillDisplay_Ud39"), ControlAction("BillDisplay_Ud39"), ControlDesc("BillDisplay_Ud39")]
        public string BillDisplay_Ud39 { get; set; }

        /// <summary>
        /// BillDisplay_Ud40
        /// </summary>		
        [Display(Name = "BillDisplay_Ud40", ShowSiblings = true), BillField(FieldKey.Billdisplayud40)]
        [FieldString, ControlName("BillDisplay_Ud40"), ControlAction("BillDisplay_Ud40"), ControlDesc("BillDisplay_Ud40")]
        public string BillDisplay_Ud40 { get; set; }

        /// <summary>
        /// BillDisplay_Ud41
        /// </summary>		
        [Display(Name = "BillDisplay_Ud41", ShowSiblings = true), BillField(FieldKey.Billdisplayud41)]
        [FieldString, ControlName("BillDisplay_Ud41"), ControlAction("BillDisplay_Ud41"), ControlDesc("BillDisplay_Ud41")]
        public string BillDisplay_Ud41 { get; set; }

        /// <summary>
        /// BillDisplay_Ud42
        /// </summary>		
        [Display(Name = "BillDisplay_Ud42", ShowSiblings = true), BillField(FieldKey.Billdisplayud42)]
        [FieldString, ControlName("BillDisplay_Ud42"), ControlAction("BillDisplay_Ud42"), ControlDesc("BillDisplay_Ud42")]
        public string BillDisplay_Ud42 { get; set; }

        /// <summary>
        /// BillDisplay_Ud43
        /// </summary>		
        [Display(Name = "BillDisplay_Ud43", ShowSiblings = true), BillField(FieldKey.Billdisplayud43)]
        [FieldString, ControlName("BillDisplay_Ud43"), ControlAction("BillDisplay_Ud43"), ControlDesc("BillDisplay_Ud43")]
        public string BillDisplay_Ud43 { get; set; }

        /// <summary>
        /// BillDisplay_Ud44
        /// </summary>		
        [Display(Name = "BillDisplay_Ud44", ShowSiblings = true), BillField(FieldKey.Billdisplayud44)]
        [FieldString, ControlName("BillDisplay_Ud44"), ControlAction("BillDisplay_Ud44"), ControlDesc("BillDisplay_Ud44")]
        public string BillDisplay_Ud44 { get; set; }

        /// <summary>
        /// BillDisplay_Ud45
        /// </summary>		
        [Display(Name = "BillDisplay_Ud45", ShowSiblings = true), BillField(FieldKey.Billdisplayud45)]
        [FieldString, ControlName("BillDisplay_Ud45"), ControlAction("BillDisplay_Ud45"), ControlDesc("BillDisplay_Ud45")]
        public string BillDisplay_Ud45 { get; set; }

        /// <summary>
        /// BillDisplay_Ud46
        /// </summary>		
        [Display(Name = "BillDisplay_Ud46", ShowSiblings = true), BillField(FieldKey.Billdisplayud46)]
        [FieldString, ControlName("BillDisplay_Ud46"), ControlAction("BillDisplay_Ud46"), ControlDesc("BillDisplay_Ud46")]
        public string BillDisplay_Ud46 { get; set; }

        /// <summary>
        /// BillDisplay_Ud47
        /// </summary>		
        [Display(Name = "BillDisplay_Ud47", ShowSiblings = true), BillField(FieldKey.Billdisplayud47)]
        [FieldString, ControlName("BillDisplay_Ud47"), ControlAction("BillDisplay_Ud47"), ControlDesc("BillDisplay_Ud47")]
        public string BillDisplay_Ud47 { get; set; }

        /// <summary>
        /// BillDisplay_Ud48
        /// </summary>		
        [Display(Name = "BillDisplay_Ud48", ShowSiblings = true), BillField(FieldKey.Billdisplayud48)]
        [FieldString, ControlName("BillDisplay_Ud48"), ControlAction("BillDisplay_Ud48"), ControlDesc("BillDisplay_Ud48")]
        public string BillDisplay_Ud48 { get; set; }

        /// <summary>
        /// BillDisplay_Ud49
        /// </summary>		
        [Display(Name = "BillDisplay_Ud49", ShowSiblings = true), BillField(FieldKey.Billdisplayud49)]
        [FieldString, ControlName("BillDisplay_Ud49"), ControlAction("BillDisplay_Ud49"), ControlDesc("BillDisplay_Ud49")]
        public string BillDisplay_Ud49 { get; set; }

        /// <summary>
        /// BillDisplay_Ud50
        /// </summary>		
        [Display(Name = "BillDisplay_Ud50", ShowSiblings = true), BillField(FieldKey.Billdisplayud50)]
        [FieldString, ControlName("BillDisplay_Ud50"), ControlAction("BillDisplay_Ud50"), ControlDesc("BillDisplay_Ud50")]
        public string BillDisplay_Ud50 { get; set; }

        #endregion

        /// <summary>
        /// Defaults to the current server time when the DTO is built. The loader overwrites it for
        /// existing bills.
        /// </summary>
        public DateTime CreateDate { get; set; }

        /// <summary>
        /// A new instance starts as a draft, so a freshly built DTO describes an unsaved bill.
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// The constructor sets this from its own clock read, apart from CreateDate. It is a
        /// DateTime, while BillDate above is a string, so the two are not kept in step by this
        /// class.
        /// </summary>
        public DateTime BillTime { get; set; }

        /// <summary>
        /// Defaults to 1 for a new plan.
        /// </summary>
        public int SelfMadeType { get; set; }

        /// <summary>
        /// Sets defaults for a new bill. All timestamps come from the server's local clock.
        /// </summary>
        public SelfMadePlanOrderIndex_LoadBillDto()
        {
            // DateTime.Now returns a value whose Kind is Local, so code that compares it with UTC
            // values must convert one side first.
            CreateDate = DateTime.Now;
            // A bool starts as false, so this line is what makes a freshly built instance a draft.
            // Nothing in this class sets it back.
            Draft = true;
            // This is a second call to DateTime.Now, made apart from the CreateDate call, so the
            // two values can differ by a few ticks. Code that compares BillTime with CreateDate
            // should not expect them to be exactly equal.
            BillTime = DateTime.Now;
            // An int starts at 0, so without this line a new instance whose loader never sets the
            // field would carry 0 instead of 1.
            SelfMadeType = 1;
        }
    }
}
