/*
 * Contract for reading prefabricated system data, returned either as a list of column properties
 * or as a DataTable.
 */
using System.Collections.Generic;
using System.Data;
namespace TelriDor.Web.UserParams
{
    public interface  ISystemPrefabricatedData
    {

        IList<Columns_Property> LoadData(SystemPrefabricatedDataDto dto);


        DataTable LoadDataTbalePerf(SystemPrefabricatedDataDto dto);
    }
}
