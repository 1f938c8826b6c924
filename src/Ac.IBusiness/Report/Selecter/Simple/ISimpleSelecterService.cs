/*
 * Contract for simple reference selectors: each method loads one kind of base info into a
 * DataTable from the same selector parameters, covering employees, products, departments, deals,
 * btypes, GetroducteBrandData, GetKetypData and ac items.
 */
namespace Ac.IBusiness.Report.Selecter.Simple
{
    /// <summary>
    /// 简单引用查询Service
    /// </summary>
    public interface ISimpleSelecterService
    {
        System.Data.DataTable GetEmployeeData(BaseInfoSelecterParams par);

        System.Data.DataTable GetProducteData(BaseInfoSelecterParams par);

        System.Data.DataTable GetDepartmentData(BaseInfoSelecterParams par);

        System.Data.DataTable GetDealData(BaseInfoSelecterParams par);

        System.Data.DataTable GetBtypeData(BaseInfoSelecterParams par);

        System.Data.DataTable GetroducteBrandData(BaseInfoSelecterParams par);

        System.Data.DataTable GetKetypData(BaseInfoSelecterParams par);

        System.Data.DataTable GetAcItemData(BaseInfoSelecterParams par);
    }
}
