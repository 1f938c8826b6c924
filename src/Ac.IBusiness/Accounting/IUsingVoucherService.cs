using Models;
using System.Collections.Generic;

namespace Ac.IBusiness.Accounting
{
    /// <summary>
    /// 常用凭证Service
    /// </summary>
    public interface IUsingVoucherService
    {
        /// <summary>
        /// 获取分页数据
        /// </summary>
        /// <param name="par">参数</param>
        /// <param name="pageIndex">页码</param>
        /// <param name="pageSize">页大小</param>
        /// <param name="totalCount">数据量</param>
        /// <returns></returns>
        List<Ac_Bas_Common_Voucher_Dto> GetPageList(Ac_Bas_Common_Voucher_Dto par,
            int pageIndex, int pageSize, ref int totalCount);
    }
}
