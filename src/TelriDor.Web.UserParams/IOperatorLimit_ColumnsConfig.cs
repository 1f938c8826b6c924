/*
 * Contract for saving a batch of operator-limit column settings and for loading column properties
 * from a load request.
 */
using System.Collections.Generic;
namespace TelriDor.Web.UserParams
{
    public interface IOperatorLimit_ColumnsConfig
    {


        bool SaveData(List<OperatorLimit_ColumnsConfigDto> dto);


        IList<Columns_Property> LoadData(OperatorLimit_ColumnsConfig_LoadDataDto dto);


    }
}
