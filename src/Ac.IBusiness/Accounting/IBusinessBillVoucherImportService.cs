using Ac.Model;
using Ac.Model.Accounting;
using Ac.Model.QueryParams.Accounting;
using System.Collections.Generic;

namespace Ac.IBusiness.Accounting
{
    /// <summary>
    /// Lists business bills that can be turned into vouchers.
    /// </summary>
    public interface IBusinessBillVoucherImportService
    {
        /// <summary>
        /// 单据头列表
        /// </summary>
        /// <param name="par"></param>
        /// <returns></returns>
        PageInfoDto<BusinessBillVoucherImportHeadDto> GetBillHeadList(BusinessBillVoucherImportQueryParams par);

        /// <summary>
        /// 单据体列表
        /// </summary>
        /// <param name="billType"></param>
        /// <param name="billNumberId"></param>
        /// <returns></returns>
        List<BusinessBillVoucherImportDetailsDto> GetBillDetailList(int billType, long[] billNumberId);


    }
}
