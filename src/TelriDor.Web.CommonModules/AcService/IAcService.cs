using TelriDor.Web.CommonModules.AcService.Model;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.CommonModules.AcService
{
    /// <inheritdoc/>
    public interface IAcService
    {
        /// <summary>
        /// 会计科目创建接口
        /// </summary>
        AcApiResult<int> CreateAccount(CreateAccountEntity model);


        /// <summary>
		/// 查找【成本费用类型】自定义算法，指定时间之后是否已生成凭证
		/// 别名：HasCostTypeVoucher
		/// </summary>
        AcApiResult<bool> HasCostTypeVoucher(DateTime startDate);

        /// <summary>
        /// 批量生成凭证
        /// </summary>
        AcApiResult<BatchCreateVouchersResponse> BatchCreateVouchers(Dictionary<int, long[]> dicParams);
    }
}
