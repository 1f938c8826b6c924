using System.Collections.Generic;
using Ac.Model.Accounting;
using Ac.Model.Accounting.VoucherCreate;

namespace Ac.IBusiness.Accounting
{
    /// <summary>
    /// 票据凭证导入服务接口
    /// </summary>
    public interface IBusinessBillVoucherImportBatchService
    {
        /// <summary>
        /// 【查询】票据凭证导入历史批次主表
        /// </summary>
        /// <param name="par">查询参数</param>
        /// <returns></returns>
        System.PageInfoDto<BusinessBillVoucherImportBatchHeadDto> QueryBillHead(
            Model.QueryParams.Accounting.BusinessBillVoucherImportBatchQueryParams par);

        /// <summary>
        /// 【批量生成】业务票号生成相应的凭证
        /// </summary>
        /// <param name="par">生成参数</param>
        /// <returns></returns>
        System.ObjResult<BatcheCreateVoucherResponseDto> CreateVouchers(BatcheCreateVoucherRequestDto par);

        /// <summary>
        /// 【删除】删除业务票号生成的凭证(删除凭证,删除业务票号生成凭证明细表,不需要回写票据状态)
        /// </summary>
        /// <param name="par">删除参数</param>
        /// <returns></returns>
        System.ObjResult<bool> DeleteVouchers(List<BatcheCreateVoucherBillRequestDto> par);
    }
}
