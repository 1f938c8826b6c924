/*
 * Read model for one expense bill as shown to the user, filled by mapping from
 * ExpenseBillOutputEntity: the header values, the multi-account split and the rows in Details. It
 * mirrors much of ExpenseBillInput. Most ids, amounts and flags here are plain int, decimal or
 * bool instead of nullable, so a missing value cannot be told apart from zero or false.
 */
using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.CoreModules.Core.Expense.ExpenseBill.Domain;
using TelriDor.Web.Models.Bill;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.CoreModules.Application.Expense.ExpenseBill.Dtos
{
    [CreateMapFrom(true, typeof(ExpenseBillOutputEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class ExpenseBillOutput : BillBase_IndexModel
    {
        /// <summary>
        /// 是否带附件
        /// </summary>
        public int WithFile { get; set; }

        public int BID { get; set; }

        public string BFullName { get; set; }	//页面显示字段
        /// <summary>
		/// 是否多账户结算
		/// </summary>
		public bool IfMulAccount { get; set; }
        /// <summary>
        /// Stays nullable here, unlike most fields in this class; on input the header validator
        /// turns a missing value into 9999.
        /// </summary>
        public Nullable<int> AlertDay { get; set; }//付款期限
        public int AID { get; set; }
        public string AFullName { get; set; }	//页面显示字段
        public int DealBID { get; set; }

        public string DealBName { get; set; }	//页面显示字段

        public int EID { get; set; }

        public string EFullName { get; set; }	//页面显示字段

        public int DID { get; set; }

        public string DFullName { get; set; }	//页面显示字段
        public int SID { get; set; }

        public string SFullName { get; set; }	//页面显示字段

        public int CID { get; set; }

        public string CFullName { get; set; }	//页面显示字段

        /// <summary>
        /// Non-nullable here, while the input Rate is checked to be neither null nor 0.
        /// </summary>
        public decimal Rate { get; set; }

        /// <summary>
		/// 过账人
		/// </summary>
		public int Poster { get; set; }

        public string PosterName { get; set; }

        /// <summary>
        /// 审核时间
        /// </summary>
        public DateTime CheckTime { get; set; }
        /// <summary>
        /// 过账日期
        /// </summary>
        public DateTime PostTime { get; set; }


        /// <summary>
        /// The charge-off pair below shows the naming: N-prefixed amounts are in the original
        /// currency and unprefixed ones in base currency, and these pairs follow the same pattern.
        /// </summary>
        public decimal TotalMoney { get; set; }
        public decimal NTotalMoney { get; set; }
        public decimal TotalInMoney { get; set; }
        public decimal NTotalInMoney { get; set; }
        public decimal PreferenceMoney { get; set; }
        public decimal NPreferenceMoney { get; set; }
        public decimal CompleteTotal { get; set; }
        public decimal NCompleteTotal { get; set; }
        /// <summary>
        /// 核销往来单位
        /// </summary>
        public int ChargeOffBID { get; set; }
        /// <summary>
        /// 核销类型
        /// </summary>
        public int ChargeOffType { get; set; }
        /// <summary>
        /// 已核销原币
        /// </summary>
        public decimal NChargeOffTotal { get; set; }
        /// <summary>
        /// 已核销本位币
        /// </summary>
        public decimal ChargeOffTotal { get; set; }
        /// <summary>
        /// 核销期间
        /// </summary>
        public int Period { get; set; }

        /// <summary>
        /// 红冲原因
        /// </summary>
        public string RedReason { get; set; }

        /// <summary>
        /// The summary comment at the end of this line belongs to IfStopMoney below.
        /// </summary>
        public bool Draft { get; set; }        /// <summary>
        /// 单据是否止付
        /// </summary>
        public int IfStopMoney { get; set; }

        /// <summary>
        /// 是否自动发起审批流
        /// </summary>
        public int IfAudit { get; set; }

        public int RedWord { get; set; }

        /// <summary>
        /// 是否跨年单据
        /// </summary>
        public int IfYearBill { get; set; }
        /// <summary>
        /// 结算方式
        /// </summary>
        public int SettleStyle { get; set; }
        /// <summary>
        /// 结算状态
        /// </summary>
        public int SettleState { get; set; }
        public int Atid { get; set; }
        public int ARAPACID { get; set; }
        /// <summary>
        /// 回写
        /// </summary>
        public int WriteOff { get; set; }
        /// <summary>
        /// 回写日期
        /// </summary>
        public DateTime WriteOffDate { get; set; }
        /// <summary>
        /// 是否对账
        /// </summary>
        public int IsCheckAccount { get; set; }
        /// <summary>
        /// 是否取消对账
        /// </summary>
		public int Reconciliation { get; set; }
        /// <summary>
        /// Account split for multi-account settlement, the same ATypeDetailEntity list the input
        /// carries; on input, each entry's AID is checked by the header validator.
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }

        /// <summary>
        /// A public field rather than a property, initialized to an empty list, so a bill read
        /// without rows holds an empty list instead of null unless something assigns it.
        /// </summary>
        public List<ExpenseBillDetailOutput> Details = new List<ExpenseBillDetailOutput>();
        #region 基本信息
        /// <summary>
        /// Same -999 default as ExpenseBillInput.ImportType, kept when nothing assigns a value.
        /// </summary>
        public int ImportType { get; set; } = -999;

        #endregion 基本信息
    }
}
