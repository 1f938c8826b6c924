using System;
using System.Collections.Generic;
using TelriDor.Web.CoreModules.Core.Arap.GatherAddBill.Domain;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using Galbenia.AutoMappers;
using  Galbenia.Web.Ajax;
namespace TelriDor.Web.CoreModules.Application.Arap.GatherAddBill.Dtos
{
    ///<summary>
    /// 其他往来单据
    ///</summary>
    [CreateMapFrom(typeof(GatherAddBillOutputEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class GatherAddBillOutput : BillBase_IndexModel
    {
        /// <summary>
        /// 往来单位ID
        /// </summary>
        public int BID { get; set; }
        /// <summary>
        /// Partner display name. Unlike the input, IDs here are not nullable, so a missing value
        /// reads as 0.
        /// </summary>
        public string BFullName { get; set; }

        /// <summary>
        /// 经手人ID
        /// </summary>
        public int EID { get; set; }
        /// <summary>
        /// Handler display name.
        /// </summary>
        public string EFullName { get; set; }

        /// <summary>
        /// 部门ID
        /// </summary>
        public int DID { get; set; }
        /// <summary>
        /// Department display name.
        /// </summary>
        public string DFullName { get; set; }

        /// <summary>
        /// 收款单位id
        /// </summary>
        public int DealBID { get; set; }
        /// <summary>
        /// Display name for DealBID.
        /// </summary>
        public string DealBName { get; set; }

        /// <summary>
        /// 分支机构ID
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// Branch display name.
        /// </summary>
        public string SFullName { get; set; }

        /// <summary>
        /// 币种
        /// </summary>
        public int CID { get; set; }
        /// <summary>
        /// Currency short name. The output has no CFullName.
        /// </summary>
        public string CName { get; set; }

        /// <summary>
        /// 汇率
        /// </summary>
        public decimal Rate { get; set; }

        /// <summary>
        /// 附件
        /// </summary>
        public int WithFile { get; set; }

        /// <summary>
        /// 过账人ID
        /// </summary>
        public int Poster { get; set; }
        /// <summary>
        /// Poster display name.
        /// </summary>
        public string PosterName { get; set; }

        /// <summary>
        /// 审核时间
        /// </summary>
        public DateTime CheckTime { get; set; }
        /// <summary>
        /// 过账时间
        /// </summary>
        public DateTime Posttime { get; set; }

        /// <summary>
        /// 原币合计
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 本币合计
        /// </summary>
        public decimal NTotalMoney { get; set; }

        /// <summary>
        /// 原币优惠合计
        /// </summary>
        public decimal PreferenceMoney { get; set; }

        /// <summary>
        /// 本币优惠合计
        /// </summary>
        public decimal NPreferenceMoney { get; set; }

        /// <summary>
        /// 核销单号
        /// </summary>
        public int ChargeOffBID { get; set; }

        /// <summary>
        /// 核销类型
        /// </summary>
        public int ChargeOffType { get; set; }

        /// <summary>
        /// 核销额
        /// </summary>
        public decimal ChargeOffTotal { get; set; }

        /// <summary>
        /// 本币核销额
        /// </summary>
        public decimal NChargeOffTotal { get; set; }

        /// <summary>
        /// 原币发生额
        /// </summary>
        public decimal CompleteTotal { get; set; }
        /// <summary>
        /// Local-currency partner of CompleteTotal.
        /// </summary>
        public decimal NCompleteTotal { get; set; }
        /// <summary>
        /// 账期
        /// </summary>
        public int Period { get; set; }
        /// <summary>
        /// 红冲原因
        /// </summary>
        public string RedReason { get; set; }

        /// <summary>
        /// 是否草稿(不入账)
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 是否已审核
        /// </summary>
        public int IfAudit { get; set; }

        /// <summary>
        /// 蓝红单
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        /// 年度结转单据
        /// </summary>
        public bool IfYearBill { get; set; }

        /// <summary>
        /// 是否停算资金
        /// </summary>
        public bool IfStopMoney { get; set; }

        /// <summary>
        /// 结算方式
        /// </summary>
        public int SettleStyle { get; set; }

        /// <summary>
        /// 结算状态
        /// </summary>
        public int SettleState { get; set; }

        /// <summary>
        /// 业务类型
        /// </summary>
        public int ATID { get; set; }

        /// <summary>
        /// 账套
        /// </summary>
        public int ARAPACID { get; set; }

        /// <summary>
        /// 核销序号
        /// </summary>
        public int WriteOff { get; set; }

        /// <summary>
        /// 最后核销日期
        /// </summary>
        public DateTime WriteOffDate { get; set; }

        /// <summary>
        /// 是否已对账
        /// </summary>
        public bool IsCheckAccount { get; set; }

        /// <summary>
        /// 有无对账及对账状态
        /// </summary>
        public int Reconciliation { get; set; }
        /// <summary>
        /// 是否修改被审核过的单据
        /// </summary>
        public int ModifyAuditBill { get; set; }

        /// <summary>
        /// 是否期初 1 期初 ，0 非期初
        /// </summary>
        public int IsAssetInit { get; set; }

        /// <summary>
        /// 明细集合
        /// </summary>
        public List<AddebtBillDetailOutput> Details { get; set; }
        /// <summary>
        /// -999 表示非导入
        /// 1 表示导入
        /// 2 表示重新导入
        /// </summary>
        public int ImportType { get; set; } = -999;
    }

    /// <summary>
    /// Display model for one bill line; the lower-case key setting matches the lower-case field
    /// names used in validation errors such as "ntotal".
    /// </summary>
    [CreateMapFrom(typeof(AddebtBillDetailOutputEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class AddebtBillDetailOutput: BillBase_DetailsModel
    {
        /// <summary>
        /// 摘要
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 往来单位ID
        /// </summary>
        public int BID { get; set; }
        /// <summary>
        /// Partner display name.
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// Partner code; detail validation errors point at the "usercode" field.
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 红蓝字
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        /// 分录行号
        /// </summary>
        public int TeamNo { get; set; }

        /// <summary>
        /// 分支机构ID
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 原币金额
        /// </summary>
        public decimal Total { get; set; }

        /// <summary>
        /// 本币金额
        /// </summary>
        public decimal NTotal { get; set; }

        /// <summary>
        /// 原币已结算额
        /// </summary>
        public decimal CompleteTotal { get; set; }
        /// <summary>
        /// 本币已结算额
        /// </summary>
        public decimal NCompleteTotal { get; set; }

        ///<summary>
        /// 当前往来已结算金额
        ///</summary>
        public decimal IniCompleteTotal { get; set; }
        /// <summary>
        /// Local-currency partner of IniCompleteTotal.
        /// </summary>
        public decimal IniNCompleteTotal { get; set; }

        /// <summary>
        /// 原币核销额
        /// </summary>
        public decimal ChargeOffTotal { get; set; }

        /// <summary>
        /// 本币核销额
        /// </summary>
        public decimal NChargeOffTotal { get; set; }
        /// <summary>
        /// 收款期限
        /// </summary>
        public int? AlertDay { get; set; }
        /// <summary>
        /// 是否停算资金
        /// </summary>
        public bool IfStopMoney { get; set; }

        /// <summary>
        /// 是否草稿
        /// </summary>
        public bool Draft { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }
        /// <summary>
        /// Edit state of this line; it matches the input detail so a round trip keeps it.
        /// </summary>
        public ModifyAuditBillDetailState BillDetailState { get; set; }
    }
}
