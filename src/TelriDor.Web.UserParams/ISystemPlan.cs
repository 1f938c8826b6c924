/*
 * Contract for reading system plan column data either as a list of column properties or as a
 * DataTable.
 */
using System.Collections.Generic;
using System.Data;
namespace TelriDor.Web.UserParams
{
    public interface  ISystemPlan
    {

        IList<Columns_Property> LoadData(Columns_Property dto);


        DataTable LoadDataTbaleSystem(Columns_Property dto);
    }
}
