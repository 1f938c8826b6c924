/*
 * Fills the voucher-date period pickers with the login account set's accounting periods, in the
 * same order for the start list and the end list.
 */
using System.Linq;
using Models;

namespace Ac.Web.Ui.Pages.Accounting
{
    public partial class AccountingVoucherList
    {
        /// <summary>
        /// 凭证日期的期间选择：startSource 为各会计期间的开始日期，endSource 为结束日期，显示为"年月期"
        /// </summary>
        private void QueryDateBind()
        {
            var periods = DbManger.GetList<Ac_Bas_Period_Db>(p => p.Sid == LoginUserInfo.Sid)
                .OrderBy(p => p.FYear).ThenBy(p => p.FMonth).ToList();
            // Ids are each period's begin date here and its end date below, both as yyyy-MM-dd,
            // while the labels are identical.
            Context["startSource"] = periods.Select(p => new { id = p.FbeginData.Format("yyyy-MM-dd"), text = $"{p.FYear}年{p.FMonth}期" }).ToList();
            Context["endSource"] = periods.Select(p => new { id = p.FEndData.Format("yyyy-MM-dd"), text = $"{p.FYear}年{p.FMonth}期" }).ToList();
        }
    }
}
