using Galbenia.Web.Ajax;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using System;
using System.Collections.Generic;
using System.Runtime.ConstrainedExecution;
namespace TelriDor.Web.CoreModules.Application.Application.Expense.SharedFeeBill.Dtos
{
    /// <summary>
    /// Load shape of a shared-fee bill: the header fields plus fee lines in Details and source bill
    /// rows in SourceDetails. Keys are lower-cased when serialized, so client code must read them
    /// in lower case.
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    public class SharedBill_LoadBillDto :BillBase_IndexModel, IBillUserDefineIndexAgreeOn, IBillUserDefineAgreeOn, IBillUserDefineStringAgreeOn, IAgreeOn, IModel, IBillUserDefineNumberAgreeOn, IBillUserDefineBaseSelectorAgreeOn
    {
       
        /// <summary>
        /// ID
        /// </summary> 
        public int EID { get; set; }

        /// <summary>
        /// Display name that goes with EID. It is carried alongside the ID so the client needs no
        /// second lookup.
        /// </summary>
        public string EFullName { get; set; }

        /// <summary>
        /// ID of the counterpart unit on the bill header. DFullName holds its display name.
        /// </summary>
        public int DID { get; set; }

        public string DFullName { get; set; }

        /// <summary>
        /// 核准时间
        /// </summary> 
        public DateTime? CheckTime { get; set; }

        /// <summary>
        /// 附带单据
        /// </summary> 
        public int WithFile { get; set; }

        /// <summary>
        /// 审核人ID
        /// </summary> 
        public int Auditor { get; set; }

        /// <summary>
        /// 须审状态
        /// </summary> 
        public int IfAudit { get; set; }


        /// <summary>
        /// 审核人姓名
        /// </summary> 
        public string AuditorName { get; set; }

        /// <summary>
        /// 红冲状态0：正常；1：单据已被红冲；2：单据为红冲生成。
        /// </summary> 
        public int RedWord { get; set; }

        /// <summary>
        /// 是否草稿单据
        /// </summary> 
        public bool Draft { get; set; }

        /// <summary>
        /// 数据来源会员ID
        /// </summary> 
        public int Sid { get; set; }

        /// <summary>
        /// 过账人ID
        /// </summary> 
        public int Poster { get; set; }

        /// <summary>
        /// 过账时间
        /// </summary> 
        public DateTime? PostTime { get; set; }

        /// <summary>
        /// 整单折本币金额
        /// </summary> 
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 整单折本币金额
        /// </summary> 
        public decimal NTotalMoney { get { return TotalMoney; } }

        /// <summary>
        /// 费用明细
        /// </summary>
        public List<SharedFeeBillFeeDetailOutput> Details { get; set; }

        /// <summary>
        /// 源单明细
        /// </summary>
        public List<System.Collections.Generic.Dictionary<string, object>> SourceDetails { get; set; } 
    }

    /// <summary>
    /// One fee line that ties a share back to its source bill through FromBillNumberID,
    /// FromBillType and FromBillID. ShareFee and NotShareFee are stored as given; nothing here
    /// checks that they add up to ExpenseTotal.
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    public class SharedFeeBillFeeDetailOutput:BillBase_DetailsModel
    {
        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }
        /// <summary>
        /// 源单单号ID
        /// </summary>
        public long FromBillNumberID { get; set; }
        /// <summary>
        /// 源单类型
        /// </summary>
        public BillType FromBillType { get; set; }
        /// <summary>
        /// 源单主表ID
        /// </summary>
        public int FromBillID { get; set; }
        /// <summary>
        /// 单据日期
        /// </summary>
        public DateTime BillDate { get; set; }
        /// <summary>
        /// 单据编码
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 往来单位代码
        /// </summary>
        public string DealBName { get; set; }
        /// <summary>
        /// 营销机构
        /// </summary>
        public string BName { get; set; }
        /// <summary>
        /// 经办人
        /// </summary>
        public string EFullName { get; set; }
        /// <summary>
        /// 往来单位
        /// </summary>
        public string DFullName { get; set; }
        /// <summary>
        /// 币种
        /// </summary>
        public string CFullName { get; set; }
        /// <summary>
        /// 汇率
        /// </summary>
        public decimal Rate { get; set; }
        /// <summary>
        /// 费用科目
        /// </summary>
        public string AUserCode { get; set; }
        /// <summary>
        /// 费用科目
        /// </summary>
        public string AFullName { get; set; }
        /// <summary>
        /// 费用合计
        /// </summary>
        public decimal NExpenseTotal { get; set; }
        /// <summary>
        /// 合计
        /// </summary>
        public decimal ExpenseTotal { get; set; }
        /// <summary>
        /// 已分摊
        /// </summary>
        public decimal ShareFee { get; set; }
        /// <summary>
        /// 未分摊
        /// </summary>
        public decimal NotShareFee { get; set; }
        /// <summary>
        /// Fee account ID that goes with the AUserCode and AFullName pair above. AID below is a
        /// separate account field on the same line.
        /// </summary>
        public int FeeAID { get; set; }
        public int AID { get; set; }
        /// <summary>
        /// 是否草稿单据
        /// </summary>
        public bool Draft { get; set; }
        /// <summary>
        /// 数据来源会员ID
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// Line amount. It is separate from ExpenseTotal and NExpenseTotal, and this type computes
        /// none of the three from the others.
        /// </summary>
        public decimal Total { get; set; }
        /// <summary>
        /// 明细备注
        /// </summary>
        public string Remarks { get; set; }
        /// <summary>
        /// 往来单位工号/代码
        /// </summary>
        public string DealCode { get; set; }
        /// <summary>
        /// 营销机构代码
        /// </summary>
        public string BCode { get; set; }
        /// <summary>
        /// 经办人工号
        /// </summary>
        public string EUserCode { get; set; }
        /// <summary>
        /// 往来单位工号
        /// </summary>
        public string DUserCode { get; set; }
        /// <summary>
        /// 币别代码
        /// </summary>
        public string CUserCode { get; set; }
    }

    /// <summary>
    /// Input used to save the user-defined fields of a shared bill. It has the same agreement
    /// interfaces as the load shape, so the same user-defined columns go round trip.
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    public class SharedUserDefineInput : BillBase_IndexModel, IBillUserDefineIndexAgreeOn,
                                               IBillUserDefineAgreeOn,
                                               IBillUserDefineStringAgreeOn,
                                               IAgreeOn,
                                               IModel,
                                               IBillUserDefineNumberAgreeOn,
                                               IBillUserDefineBaseSelectorAgreeOn
    {
        /// <summary>
        /// 单据明细 
        /// </summary>
        public IList<TelriDor.Web.BillPublicService.UserDefine.Entity.UserDefineBillDetailEntity> Details { get; set; }
    }
}
