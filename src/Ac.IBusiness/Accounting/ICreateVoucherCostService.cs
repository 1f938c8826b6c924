using Ac.Model;
using System.Collections.Generic;

namespace Ac.IBusiness.Accounting
{
    /// <summary>
    ///  结账生成成本计算单
    /// </summary>
    public interface ICreateVoucherCostService
    {
        /// <summary>
        /// 根据账期生成相应的成本计算单
        /// </summary>
        /// <param name="period"></param>
        /// <returns></returns>
        ObjResult<List<string>> CreateVouchers(Models.Ac_Bas_Period_Dto period);

        /// <summary>
        /// 是否有生成单据
        /// </summary>
        /// <param name="period"></param>
        /// <returns></returns>
        ObjResult<bool> ExistCostVoucher(Models.Ac_Bas_Period_Dto period);
    }
}
