/*
 * Contract for exact lookups of base info used on bills: a general Query plus finders for
 * employees, products, departments, deals, brands and stocks, each taking selector parameters and
 * returning an untyped object.
 */
using Ac.Model;

namespace Ac.IBusiness.Report.Selecter.Simple
{
    /// <summary>
    /// 单据辅助精确查询Service
    /// </summary>
    public interface IBaseInfoPreciseQueryService
    {
        object Query(BaseInfoSelecterParams par);

        object FindEmployee(BaseInfoSelecterParams par);

        object FindProducte(BaseInfoSelecterParams par);

        object FindDepartment(BaseInfoSelecterParams par);

        object FindDeal(BaseInfoSelecterParams par);

        object FindProducteBrand(BaseInfoSelecterParams par);

        object FindStock(BaseInfoSelecterParams par);
    }
}
