/*
 * Contract for generating the profit and loss carry-forward voucher from one parameter object,
 * with success reported as ObjResult<bool>.
 */
using Ac.Model;
using Ac.Model.Accounting;
using Ac.Model.BaseInfo;
using Ac.Model.QueryParams.Accounting;

namespace Ac.IBusiness.Accounting
{
    /// <summary>
    /// 损益结转Service
    /// </summary>
    public interface IProfitAndLossCarriedForwardService
    {
        ObjResult<bool> GenerateVoucher(ProfitAndLossCarriedForwardDto par);
    }
}
