using TelriDor.Web.FrameWorks.Dtos;
using Galbenia.Web.Ajax;
namespace TelriDor.Web.CoreModules.Application.Common.Dtos
{
    /// <summary>
    /// Bill-level flags checked before un-auditing; 1 means reconciled, verified or fee-shared.
    /// </summary>
    [Galbenia.Web.Ajax.EntityClass(LowerCaseKey = true)]
    /// <summary>
    /// 反审核单据修改单据的状态
    /// </summary>
    public class ModifyAuditBillIndexStateDto
    {
        /// <summary>
        /// 单据是否被对账，==1表示被对账
        /// </summary>
        public int BalancedForBill { get; set; }
        /// <summary>
        /// 单据是否被核销,==1表示被核销
        /// </summary>
        public int IsVerification { get; set; }

        /// <summary>
        /// 单据是否被采购费用分摊 == 1 表示被费用分摊
        /// </summary>
        public int CalledByBuyFeeShare { get; set; }

        /// <summary>
        /// 单据是否被销售费用分摊 == 1 表示被费用分摊
        /// </summary>
        public int CalledBySaleFeeShare { get; set; }
    }
}
