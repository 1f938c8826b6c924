/*
 * Plain data carriers for a cash expense bill. CashExpenseBillEntity with its
 * CashExpenseBillDetailEntity rows is the inbound shape, and CashExpenseBillOutputEntity with
 * CashExpenseBillDetailOutputEntity rows is the returned shape. None of the types holds logic.
 * Header identity such as BillNumberID and BillType is repeated on every row, and both header
 * types carry multi-entry rows (MultAType) plus user-defined header and row objects. The inbound
 * and outbound sides differ in several member types and in name casing, so copying between them
 * cannot be done only by matching names and types.
 */
using System;
using System.Collections.Generic;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.CommonModules.Validation.UserParam.Dto.Entity;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;

namespace TelriDor.Web.CoreModules.Core.Expense.CashExpenseBill.Domain
{
    /// <summary>
    /// On a new instance, Details, MultAType, UserDefineIndex and UserDefineDetail are null because
    /// none has an initializer, so code that walks the rows must assign them first. ImportType
    /// starts at -999 and IsIni at false, DateTime members start at DateTime.MinValue, and int
    /// members start at 0. An unset AID is therefore null, while an unset EID, DID or SID is 0.
    /// BillDate is held as a string rather than a DateTime, and IfMulAccount is a bool here.
    /// </summary>
    public class CashExpenseBillEntity
    {
        /// <summary>单据ID</summary>
        public long BillNumberID { get; set; }

        /// <summary>单据日期</summary>
        public string BillDate { get; set; }

        /// <summary>单据号码</summary>
        public string BillCode { get; set; }

        /// <summary>单据类型</summary>
        public BillType BillType { get; set; }

        /// <summary>是否多条分录</summary>
        public bool IfMulAccount { get; set; }

        /// <summary>外币整单合计</summary>
        public decimal TotalInMoney { get; set; }

        /// <summary>本币整单合计</summary>
        public decimal NTotalInMoney { get; set; }

        /// <summary>经手人ID</summary>
        public int EID { get; set; }

        /// <summary>经手人名称</summary>
        public string EFullName { get; set; }

        /// <summary>部门ID</summary>
        public int DID { get; set; }

        /// <summary>部门名称</summary>
        public string DFullName { get; set; }

        /// <summary>仓库ID</summary>
        public int SID { get; set; }

        /// <summary>仓库名称</summary>
        public string SFullName { get; set; }

        /// <summary>银行ID</summary>
        public int? AID { get; set; }

        /// <summary>银行名称</summary>
        public string AFullName { get; set; }

        /// <summary>币种ID</summary>
        public int CID { get; set; }

        /// <summary>币种名称</summary>
        public string CName { get; set; }

        /// <summary>汇率</summary>
        public decimal Rate { get; set; }

        /// <summary>制单人ID</summary>
        public int Maker { get; set; }

        /// <summary>制单人姓名</summary>
        public string makername { get; set; }

        /// <summary>审核人ID</summary>
        public int Reviser { get; set; }

        /// <summary>过账人ID</summary>
        public int Poster { get; set; }

        /// <summary>审核人姓名</summary>
        public string ReviserName { get; set; }

        /// <summary>过账人姓名</summary>
        public string PosterName { get; set; }

        /// <summary>制单时间</summary>
        public DateTime CreateDate { get; set; }

        /// <summary>附件表ID</summary>
        public string FileIDList { get; set; }

        /// <summary>最后更新时间</summary>
        public DateTime LastUpdateTime { get; set; }

        /// <summary>审核时间</summary>
        public DateTime CheckTime { get; set; }

        /// <summary>过账时间</summary>
        public DateTime PostTime { get; set; }

        /// <summary>本币整单合计</summary>
        public decimal TotalMoney { get; set; }

        /// <summary>外币整单合计</summary>
        public decimal NTotalMoney { get; set; }

        /// <summary>期间</summary>
        public int Period { get; set; }

        /// <summary>备注</summary>
        public string Comment { get; set; }

        /// <summary>摘要</summary>
        public string Explain { get; set; }

        /// <summary>红冲原因说明</summary>
        public string RedReason { get; set; }

        /// <summary>是否草稿单，默认false</summary>
        public bool Draft { get; set; }

        /// <summary>审核单时使用</summary>
        public IfAuditStatus IfAudit { get; set; }

        /// <summary>是否红字，默认0 0：非红字 1：已被红冲 -1：红冲单</summary>
        public int RedWord { get; set; }

        /// <summary>对应财务ID</summary>
        public int ATID { get; set; }

        /// <summary>往来账表ID</summary>
        public int ARAPACID { get; set; }

        /// <summary>是否已核销；默认0 1-已进行核销操作</summary>
        public int WriteOff { get; set; }

        /// <summary>是否初始化单据，初始化单据不需要做重复性校验，默认false</summary>
        public bool IsIni { get; set; } = false;

        /// <summary>多条分录业务字段实体类集合</summary>
        public List<ATypeDetailEntity> MultAType { get; set; }

        /// <summary>核销日期</summary>
        public DateTime WriteOffDate { get; set; }

        /// <summary>导入支持：-999表示以正常单据录入的</summary>
        public int ImportType { get; set; } = -999;

        /// <summary>保存费用单时传入原单据的id，主要在修改校验后并且审批通过不用重新验证，同时对原单据进行修改
        /// </summary>
        public int ModifyAuditBill { get; set; }

        /// <summary>单据子表集合</summary>
        public List<CashExpenseBillDetailEntity> Details { get; set; }

        /// <summary>用户自定义表头对象</summary>
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }

        /// <summary>用户自定义表体对象</summary>
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }
    }

    /// <summary>
    /// One row of the inbound bill. BillNumberID, BillType, Draft, IsIni and RedWord repeat header
    /// values on each row, and nothing in the type ties them to CashExpenseBillEntity, so they
    /// match the header only if the code filling them sets them together. Total and NTotal are
    /// non-nullable decimals, so an unset row total reads as 0 rather than null. The string members
    /// such as usercode, fullname and Remarks start as null.
    /// </summary>
    public class CashExpenseBillDetailEntity
    {
        /// <summary>
        /// Has no summary and is the one inbound row member with no counterpart, in any casing, on
        /// CashExpenseBillDetailOutputEntity; an unset value is 0.
        /// </summary>
        public int __RowIndex { get; set; }

        /// <summary>单据ID</summary>
        public long BillNumberID { get; set; }

        /// <summary>
        /// Written fully qualified, so it binds to TelriDor.Web.Models.BillType regardless of other
        /// imported namespaces; the header's BillType reaches the same namespace through its using
        /// directive.
        /// </summary>
        public TelriDor.Web.Models.BillType BillType { get; set; }

        /// <summary>费用项目ID</summary>
        public int AID { get; set; }

        /// <summary>费用项目代码</summary>
        public string usercode { get; set; }

        /// <summary>费用项目名称</summary>
        public string fullname { get; set; }

        /// <summary>合计</summary>
        public decimal Total { get; set; }

        /// <summary>备注</summary>
        public string Remarks { get; set; }

        /// <summary>产品队号</summary>
        public string TeamNo { get; set; }

        /// <summary>表体ID</summary>
        public int ID { get; set; }

        /// <summary>仓库ID</summary>
        public int SID { get; set; }

        /// <summary>合计（本位币)</summary>
        public decimal NTotal { get; set; }

        /// <summary>部门ID</summary>
        public int DID { get; set; }

        /// <summary>部门名称</summary>
        public string dfullname { get; set; }

        /// <summary>分录经手人ID</summary>
        public int EID { get; set; }

        /// <summary>分录经手人姓名</summary>
        public string efullname { get; set; }

        /// <summary>数据显示顺号</summary>
        public int ShowOrder { get; set; }

        /// <summary>是否草稿单，默认false</summary>
        public bool Draft { get; set; }

        /// <summary>是否初始化单据，初始化单据不需要做重复性校验，默认false</summary>
        public bool IsIni { get; set; } = false;

        /// <summary>是否红字单据</summary>
        public int RedWord { get; set; }

        /// <summary>
        /// Distinct from usercode above because C# names are case-sensitive. Setting one leaves the
        /// other null, so code reading a row has to know which of the two was filled.
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// Likewise separate from fullname; each stays null until it is set on its own.
        /// </summary>
        public string FullName { get; set; }
    }

    /// <summary>
    /// Outbound header. Unlike the inbound entity, Details is a public field initialized to an
    /// empty list, so it is not null on a new instance and rows can be added directly, though
    /// MultAType and UserDefineDetail stay null until set. IfAudit is an int rather than
    /// IfAuditStatus, IfMulAccount is an int using 1 and 0 rather than a bool, and AID is a plain
    /// int, so a null inbound AID must become some int value here. It adds CFullName, spells
    /// MakerName with capitals, and has no FileIDList, CName, IsIni or ModifyAuditBill.
    /// </summary>
    public class CashExpenseBillOutputEntity
    {
        /// <summary>单据ID</summary>
        public long BillNumberID { get; set; }

        /// <summary>单据日期</summary>
        public string BillDate { get; set; }

        /// <summary>单据号码</summary>
        public string BillCode { get; set; }

        /// <summary>单据类型</summary>
        public BillType BillType { get; set; }

        /// <summary>经手人ID</summary>
        public int EID { get; set; }

        /// <summary>经手人名称</summary>
        public string EFullName { get; set; }

        /// <summary>部门ID</summary>
        public int DID { get; set; }

        /// <summary>部门名称</summary>
        public string DFullName { get; set; }

        /// <summary>仓库ID</summary>
        public int SID { get; set; }

        /// <summary>仓库名称</summary>
        public string SFullName { get; set; }

        /// <summary>客户id</summary>
        public int CID { get; set; }

        /// <summary>客户名称</summary>
        public string CFullName { get; set; }

        /// <summary>银行ID</summary>
        public int AID { get; set; }

        /// <summary>银行名称</summary>
        public string AFullName { get; set; }

        /// <summary>汇率</summary>
        public decimal Rate { get; set; }

        /// <summary>制单人ID</summary>
        public int Maker { get; set; }

        /// <summary>制单人姓名</summary>
        public string MakerName { get; set; }

        /// <summary>审核人ID</summary>
        public int Reviser { get; set; }

        /// <summary>审核人姓名</summary>
        public string ReviserName { get; set; }

        /// <summary>过账人ID</summary>
        public int Poster { get; set; }

        /// <summary>过账人姓名</summary>
        public string PosterName { get; set; }

        /// <summary>制单时间</summary>
        public DateTime CreateDate { get; set; }

        /// <summary>最后更新时间</summary>
        public DateTime LastUpdateTime { get; set; }

        /// <summary>审核时间</summary>
        public DateTime CheckTime { get; set; }

        /// <summary>过账时间</summary>
        public DateTime PostTime { get; set; }

        /// <summary>外币合计</summary>
        public decimal NTotalInMoney { get; set; }

        /// <summary>合计</summary>
        public decimal TotalInMoney { get; set; }

        /// <summary>本位币整单合计</summary>
        public decimal TotalMoney { get; set; }

        /// <summary>外币整单合计</summary>
        public decimal NTotalMoney { get; set; }

        /// <summary>期间</summary>
        public int Period { get; set; }

        /// <summary>备注</summary>
        public string Comment { get; set; }

        /// <summary>摘要</summary>
        public string Explain { get; set; }

        /// <summary>红冲原因说明</summary>
        public string RedReason { get; set; }

        /// <summary>是否草稿单，默认false</summary>
        public bool Draft { get; set; }

        /// <summary>红冲时用到的审核状态替换字段
        /// 1、能保持原单据的审核状态
        /// 2、能够自动审核
        /// </summary>
        public int IfAudit { get; set; }

        /// <summary>是否红字，默认0 0：非红字 1：已被红冲 -1：红冲单</summary>
        public int RedWord { get; set; }

        /// <summary>对应财务ID</summary>
        public int ATID { get; set; }

        /// <summary>往来账表ID</summary>
        public int ARAPACID { get; set; }

        /// <summary>是否已核销；默认0 1-已进行核销操作</summary>
        public int WriteOff { get; set; }

        /// <summary>核销日期</summary>
        public DateTime WriteOffDate { get; set; }

        /// <summary>是否多条分录  1是 0否</summary>
        public int IfMulAccount { get; set; }

        /// <summary>多条分录业务字段实体类集合</summary>
        public List<ATypeDetailEntity> MultAType { get; set; }

        /// <summary>导入支持：-999表示以正常单据录入的</summary>
        public int ImportType { get; set; } = -999;

        /// <summary>单据子表集合</summary>
        public List<CashExpenseBillDetailOutputEntity> Details = new List<CashExpenseBillDetailOutputEntity>();

        /// <summary>用户自定义表头对象</summary>
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }

        /// <summary>用户自定义表体对象</summary>
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }
    }

    /// <summary>
    /// Outbound row. It uses capitalized DFullName and EFullName where the inbound row has
    /// dfullname and efullname, and it adds SFullName and AFullName. It has no __RowIndex and no
    /// lowercase usercode or fullname. IsIni has no initializer but, being a bool, still starts
    /// false, matching the inbound default.
    /// </summary>
    public class CashExpenseBillDetailOutputEntity
    {
        /// <summary>单据ID</summary>
        public long BillNumberID { get; set; }

        /// <summary>
        /// Fully qualified in the same way as on the inbound row, binding to
        /// TelriDor.Web.Models.BillType.
        /// </summary>
        public TelriDor.Web.Models.BillType BillType { get; set; }

        /// <summary>费用项目ID</summary>
        public int AID { get; set; }

        /// <summary>费用项目名称</summary>
        public string AFullName { get; set; }

        /// <summary>合计</summary>
        public decimal Total { get; set; }

        /// <summary>备注</summary>
        public string Remarks { get; set; }

        /// <summary>产品队号</summary>
        public string TeamNo { get; set; }

        /// <summary>表体ID</summary>
        public int ID { get; set; }

        /// <summary>仓库ID</summary>
        public int SID { get; set; }

        /// <summary>仓库名称</summary>
        public string SFullName { get; set; }

        /// <summary>合计（本位币)</summary>
        public decimal NTotal { get; set; }

        /// <summary>部门ID</summary>
        public int DID { get; set; }

        /// <summary>部门名称</summary>
        public string DFullName { get; set; }

        /// <summary>分录经手人ID</summary>
        public int EID { get; set; }

        /// <summary>分录经手人姓名</summary>
        public string EFullName { get; set; }

        /// <summary>数据显示顺号</summary>
        public int ShowOrder { get; set; }

        /// <summary>是否草稿单，默认false</summary>
        public bool Draft { get; set; }

        /// <summary>是否包含初始化数据，默认false</summary>
        public bool IsIni { get; set; }

        /// <summary>单据是否是红字单据</summary>
        public int RedWord { get; set; }

        /// <summary>
        /// The output row's only code property; by exact name it matches the inbound UserCode, not
        /// the lowercase usercode.
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// Separate from AFullName on the same row; both are strings that stay null until set.
        /// </summary>
        public string FullName { get; set; }
    }
}
