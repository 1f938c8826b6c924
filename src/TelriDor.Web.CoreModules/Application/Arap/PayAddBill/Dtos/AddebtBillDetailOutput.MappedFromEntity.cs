using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;
using TelriDor.Web.CoreModules.Core.Arap.PayAddBill.Domain;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;

namespace TelriDor.Web.CoreModules.Application.Arap.PayAddBill.Dtos
{
    #region
    /// <summary>
    /// 返回表体明细实体
    /// </summary>
    [CreateMapFrom(typeof(AddebtBillDetailOutputEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class AddebtBillDetailOutput : BillBase_DetailsModel
    {
       

        /// <summary>
        /// Line note.
        /// </summary>
        public string Remarks { get; set; }
      
        /// <summary>
        /// Partner id for this line.
        /// </summary>
        public int BID { get; set; }
      
        /// <summary>
        /// Partner name for this line.
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// Partner code; the input line has no matching field.
        /// </summary>
        public string UserCode{ get; set; }
        /// <summary>
        /// 是否红单
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        /// 团号
        /// </summary>
        public int TeamNo { get; set; }

        /// <summary>
        /// 分支Id
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 总额
        /// </summary>
        public decimal Total { get; set; }

        /// <summary>
        /// 原币总额
        /// </summary>
        public decimal NTotal { get; set; }

        /// <summary>
        /// 本币已结算金额
        /// </summary>
        public decimal CompleteTotal { get; set; }
        /// <summary>
        /// 原币已结算金额
        /// </summary>
        public decimal NCompleteTotal { get; set; }

        /// <summary>
        /// 期初本币已结算金额
        /// </summary>
        public decimal IniCompleteTotal { get; set; }

        /// <summary>
        /// 期初原币已结算
        /// </summary>
        public decimal IniNCompleteTotal { get; set; }

        /// <summary>
        /// 本币核销金额
        /// </summary>
        public decimal ChargeOffTotal { get; set; }
        /// <summary>
        /// 原币核销金额
        /// </summary>
        public decimal NChargeOffTotal { get; set; }
        /// <summary>
        /// 付款期限
        /// </summary>
        public int? AlertDay { get; set; }

        

        /// <summary>
        /// 是否停息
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
        /// Per-line modify and audit state, matching the input line.
        /// </summary>
        public ModifyAuditBillDetailState BillDetailState { get; set; }
    }
    #endregion
}
