using System;
using System.Collections.Generic;
using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.CoreModules.Core.Arap.PayAddBill.Domain;
using TelriDor.Web.Models.Bill;

namespace TelriDor.Web.CoreModules.Application.Arap.PayAddBill.Dtos
{
    /// <summary>
    /// Bill read back for display, mapped from PayAddBillOutputEntity; ids and amounts are
    /// non-nullable here, unlike the input.
    /// </summary>
    [CreateMapFrom(typeof(PayAddBillOutputEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class PayAddBillOutput: BillBase_IndexModel
    {
        /// <summary>
        /// 往来单位Id
        /// </summary>
        public int BID { get; set; }
        /// <summary>
        /// Partner display name.
        /// </summary>
        public string BFullName { get; set; }
        /// <summary>
        /// 经手人Id
        /// </summary>
        public int EID { get; set; }
        /// <summary>
        /// Handler display name.
        /// </summary>
        public string EFullName { get; set; }
        /// <summary>
        /// 部门Id
        /// </summary>
        public int DID { get; set; }
        /// <summary>
        /// Department display name.
        /// </summary>
        public string DFullName { get; set; }
        //摘要：
        //付款单位Id
        public int DealBID { get; set; }
        /// <summary>
        /// Paying partner display name.
        /// </summary>
        public string DealBName { get; set; }
        /// <summary>
        /// 分支机构Id
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// Branch display name.
        /// </summary>
        public string SFullName { get; set; }

        /// <summary>
        /// 业务图片张数
        /// </summary>
        public int WithFile { get; set; }
        /// <summary>
        /// 结算币别Id
        /// </summary>
        public int CID { get; set; }
        /// <summary>
        /// Currency name; named CName here but CFullName on the input, so the two do not line up by
        /// name.
        /// </summary>
        public string CName { get; set; }

        /// <summary>
        /// 汇率
        /// </summary>
        public decimal Rate { get; set; }

        /// <summary>
        /// 制单人
        /// </summary>
        public string makername { get; set; }

        /// <summary>
        /// 记账人Id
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
        /// 记账时间
        /// </summary>
        public DateTime Posttime { get; set; }

        /// <summary>
        /// 本币总金额
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 原币总金额
        /// </summary>
        public decimal NTotalMoney { get; set; }

        /// <summary>
        /// 优惠总金额
        /// </summary>
        public decimal PreferenceMoney { get; set; }

        /// <summary>
        /// 原币优惠总金额
        /// </summary>
        public decimal NPreferenceMoney { get; set; }

        /// <summary>
        /// 核销的单据Id
        /// </summary>
        public int ChargeOffBID { get; set; }

        /// <summary>
        /// 核销的单据类型
        /// </summary>
        public int ChargeOffType { get; set; }

        /// <summary>
        /// 本币已核销总额
        /// </summary>
        public decimal ChargeOffTotal { get; set; }

        /// <summary>
        /// 原币已核销总额
        /// </summary>
        public decimal NChargeOffTotal { get; set; }

        /// <summary>
        /// 本币已结算总额
        /// </summary>
        public decimal CompleteTotal { get; set; }
        /// <summary>
        /// 原币已结算总额
        /// </summary>
        public decimal NCompleteTotal { get; set; }
       
        /// <summary>
        /// 期数
        /// </summary>
        public int Period { get; set; }

        /// <summary>
        /// 红冲原因
        /// </summary>
        public string RedReason { get; set; }

        /// <summary>
        /// 是否草稿
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 是否审核
        /// </summary>
        public int IfAudit { get; set; }

        /// <summary>
        /// 是否已生成红字单据
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        /// 是否年结单据
        /// </summary>
        public bool IfYearBill { get; set; }

        /// <summary>
        /// 标识是否期初单据
        /// </summary>
        public bool IsIni { get; set; }
        /// <summary>
        /// Whether interest has stopped for the bill.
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
        /// 账类Id
        /// </summary>
        public int ATID { get; set; }

        /// <summary>
        /// 快捷Id
        /// </summary>
        public int ARAPACID { get; set; }

        /// <summary>
        /// 已核销次数
        /// </summary>
        public int WriteOff { get; set; }

        /// <summary>
        /// 最后核销日期
        /// </summary>
        public DateTime WriteOffDate { get; set; }
        /// <summary>
        /// Whether the bill has been checked against the partner's account.
        /// </summary>
        public bool IsCheckAccount { get; set; }
        /// <summary>
        /// Reconciliation state of the bill.
        /// </summary>
        public int Reconciliation { get; set; }
        /// <summary>
        /// 0 means audited, above 0 means modified, and -1 means modified and audited again,
        /// matching the input field.
        /// </summary>
        public int ModifyAuditBill { get; set; }

        /// <summary>
        /// Whether this is opening-asset data.
        /// </summary>
        public int IsAssetInit { get; set; }
        

        /// <summary>
        /// 多类型账类
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }

        /// <summary>
        /// 明细
        /// </summary>
        public List<AddebtBillDetailOutput> Details { get; set; }

        /// <summary>
        /// User-defined header values read back with the bill.
        /// </summary>
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }//自定义内容
        /// <summary>
        /// User-defined line values read back with the bill.
        /// </summary>
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }//自定义内容

   
        /// <summary>
        /// 导入进度类型
        /// </summary>
        public int ImportType { get; set; } = -999;
    }
}
