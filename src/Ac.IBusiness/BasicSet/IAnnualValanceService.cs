/*
 * Contract for year-end processing, with a separate entry point for cashier data.
 */
using Ac.Model;
using Ac.Model.QueryParams.BaseInfo;

namespace Ac.IBusiness.BasicSet
{
    public interface IAnnualValanceService
    {
        ObjResult<bool> Processing(AnnualValanceParsms par);

        ObjResult<bool> CashierProcessing(AnnualValanceParsms par);
    }
}
