using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;
using TelriDor.Web.CoreModules.Core.Arap.PreSettleBill.Domain;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Application.Arap.PreSettleBill.Dtos
{
	/// <summary>
	/// Read model for a pre-settlement bill, mapped from PreSettleBillOutputEntity. Keys are
	/// lower-cased for the client through EntityClass.
	/// </summary>
	[CreateMapFrom(typeof(PreSettleBillOutputEntity))]
	[EntityClass(LowerCaseKey = true)]
    public class PreSettleBillOutput : BillBase_IndexModel
    {
        /// <summary>
        /// 收款单位ID
        /// </summary>
        public int BID { get; set; }

        //往来项目名称
        public string BFullName { get; set; }

        /// <summary>        
        /// 经手人        
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// Handler name shown beside EID.
        /// </summary>
        public string EFullName { get; set; }


        /// <summary>
        /// Whether the bill has attachments, sent to the client as an int.
        /// </summary>
        public int WithFile { get; set; }

        /// <summary>        
        /// 所属部门        
        /// </summary>
        public int DID { get; set; }

        /// <summary>
        /// Department name shown beside DID.
        /// </summary>
        public string DFullName { get; set; }

        /// <summary>
        /// Trading partner id. It can differ from BID only when third-party pay is enabled on
        /// input.
        /// </summary>
        public int DealBID { get; set; }
        //往来项目名称
        public string DealBName { get; set; }

        /// <summary>        
        /// 所属机构        
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// Branch name shown beside SID.
        /// </summary>
        public string SFullName { get; set; }

        /// <summary>
        /// Settlement currency id. The input side calls its name CFullName, but here it is CName.
        /// </summary>
        public int CID { get; set; }

        //结算币种
        public string CName { get; set; }

        /// <summary>
        /// Exchange rate, non-nullable here even though it is nullable but required on input.
        /// </summary>
        public decimal Rate { get; set; }

        /// <summary>
        /// Poster id, with the name in PosterName.
        /// </summary>
        public int Poster { get; set; }

        /// <summary>
        /// Name shown for Poster.
        /// </summary>
        public string PosterName { get; set; }

        /// <summary>
        /// Review time.
        /// </summary>
        public DateTime CheckTime { get; set; }

        /// <summary>
        /// Posting time.
        /// </summary>
        public DateTime Posttime { get; set; }

        /// <summary>        
        /// 本位币金额        
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>        
        /// 原币金额        
        /// </summary>
        public decimal NTotalMoney { get; set; }

        /// <summary>        
        /// 本币优惠金额        
        /// </summary>
        public decimal PreferenceMoney { get; set; }

        /// <summary>        
        /// 原币优惠金额        
        /// </summary>
        public decimal NPreferenceMoney { get; set; }

        /// <summary>        
        /// 抵销往来单位        
        /// </summary>
        public int ChargeOffBID { get; set; }

        /// <summary>        
        /// 核销类型        
        /// </summary>
        public int ChargeOffType { get; set; }

        /// <summary>        
        /// 核销金额        
        /// </summary>
        public decimal ChargeOffTotal { get; set; }

        /// <summary>        
        /// 核销原币金额        
        /// </summary>
        public decimal NChargeOffTotal { get; set; }

        /// <summary>        
        /// 完全匹配金额        
        /// </summary>
        public decimal CompleteTotal { get; set; }

        /// <summary>        
        /// 完全匹配原币 金额        
        /// </summary>
        public decimal NCompleteTotal { get; set; }

        /// <summary>
        /// Used for write-off, as on the input.
        /// </summary>
        public int Period { get; set; }

        /// <summary>        
        /// 冲红原因        
        /// </summary>
        public string RedReason { get; set; }

        /// <summary>        
        /// 草稿        
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>        
        /// 是否已审核        
        /// </summary>
        public int IfAudit { get; set; }

        /// <summary>        
        /// 红蓝标志        
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>        
        /// 是否期初建账年度单        
        /// </summary>
        public bool IfYearBill { get; set; }

        /// <summary>        
        /// 是否冻结预收款        
        /// </summary>
        public bool IfStopMoney { get; set; }

        /// <summary>        
        /// 结算方式        
        /// </summary>
        public int SettleStyle { get; set; }

        /// <summary>        
        /// 0未收款 1已收款 2已核销        
        /// </summary>
        public int SettleState { get; set; }

        /// <summary>        
        /// 备付金账户        
        /// </summary>
        public int ATID { get; set; }

        /// <summary>        
        /// 冲销的预收款单编号        
        /// </summary>
        public int ARAPACID { get; set; }

        /// <summary>        
        /// 核销状态        
        /// </summary>
        public int WriteOff { get; set; }

        /// <summary>        
        /// 最后核销日期        
        /// </summary>
        public DateTime WriteOffDate { get; set; }

        /// <summary>        
        /// 往来核对        
        /// </summary>
        public bool IsCheckAccount { get; set; }

        /// <summary>        
        /// 同一往来单位收、付、预  退生成的单子是一样的        
        /// </summary>
        public int Reconciliation { get; set; }


        /// <summary>
        /// Lines of the bill. Each one is a PreSettleBillDetailOutput.
        /// </summary>
        public List<PreSettleBillDetailOutput> Details { get; set; }

        /// <summary>
        /// 原币应收合计
        /// </summary>
        public decimal NARTotal { get; set; }

        /// <summary>
        /// 原币预收合计
        /// </summary>
        public decimal NPreARTotal { get; set; }

        /// <summary>
        /// 导入类型
        /// </summary>
        public int ImportType { get; set; } = -999;

    }


    /// <summary>
    /// One bill line as read back, mapped from PreSettleBillDetailOutputEntity with lower-cased
    /// keys.
    /// </summary>
    [CreateMapFrom(typeof(PreSettleBillDetailOutputEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class PreSettleBillDetailOutput : BillBase_DetailsModel
    {
        /// <summary>        
        /// 摘要        
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>        
        /// 会计科目        
        /// </summary>
        public int AID { get; set; }

        /// <summary>        
        /// 会计科目    
        /// </summary>
        public string AFullName { get; set; }

        /// <summary>
        /// FullName and UserCode are the account name and code. The input spells them in lower case
        /// as fullname and usercode.
        /// </summary>
        public string FullName { get; set; }
        public string UserCode { get; set; }

        /// <summary>        
        /// 账户本位币金额        
        /// </summary>
        public decimal Total { get; set; }

        /// <summary>        
        /// 组号        
        /// </summary>
        public int TeamNo { get; set; }

        /// <summary>        
        /// 部门ID        
        /// </summary>
        public int SID { get; set; }

        /// <summary>        
        /// 往来项目        
        /// </summary>
        public int VipID { get; set; }

        /// <summary>        
        /// 对应单据类型        
        /// </summary>
        public int OrderBillType { get; set; }

        /// <summary>        
        /// 对应单据ID        
        /// </summary>
        public int OrderBillId { get; set; } = -1;

        /// <summary>
        /// 对应单据编号
        /// </summary>
        public long OrderBillNumberID { get; set; } = -1;


        /// <summary>
        /// 对应单据编号
        /// </summary>
        public string OrderBillCode { get; set; }


        /// <summary>        
        /// 账户原币金额        
        /// </summary>
        public decimal NTotal { get; set; }

        /// <summary>        
        /// 草稿        
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>        
        /// 红蓝标志        
        /// </summary>
        public int RedWord { get; set; }
    }
}
