/*
 * Contract for cash flow projects: list them, delete one by id, and run a UsingData step that
 * takes no arguments.
 */
using Ac.Model;
using Ac.Model.Asset;
using System.Collections.Generic;

namespace Ac.IBusiness.CashFlow
{
    /// <summary>
    /// 现金流量项目设置Service
    /// </summary>
    public interface IProjectSetListService
    {
        ObjResult<bool> UsingData();

        ObjResult<List<Ac_Report_Cash_Project_Index_Dto>> GetList();

        ObjResult<bool> Delete(long id);
    }
}
