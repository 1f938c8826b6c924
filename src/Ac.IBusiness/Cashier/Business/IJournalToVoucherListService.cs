using Ac.Model.Cashier.Report;
using Ac.Model.Enum;
using Ac.Model.Enum.Voucher;
using System.Collections.Generic;

namespace Ac.IBusiness.Cashier.Business
{
    /// <summary>
    /// 业务流水生成凭证
    /// </summary>
    public interface IJournalToVoucherListService
    {
        /// <summary>
        /// 列表
        /// </summary>
        /// <param name="par"></param>
        /// <returns></returns>
        List<JournalToVoucherListDto> GetList(Model.QueryParams.Cashier.JournalToVoucherListQueryParams par);

        /// <summary>
        /// 【生成凭证】
        /// </summary>
        /// <param name="ids"></param>
        /// <param name="summaryType"></param>
        /// <returns></returns>
        ObjResult<bool> BatchCreateVoucher(long[] ids, JournalCreateVoucherSummaryType summaryType);

        /// <summary>
        /// 【删除凭证】
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        ObjResult<bool> BatchDeleteVoucher(long[] ids);
    }
}
